/*
 * Holds one maintenance record for display and serialization: four text fields, a creation time, a
 * selection flag and an icon string. Each property raises change notifications through
 * ObservableObject.SetProperty. Only the members marked DataMember take part in data-contract
 * serialization, so IsChecked and IconPath stay out of serialized output. Two constructors fill
 * either the full record or just the name and creation time.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Runtime.Serialization;

namespace IXVOTRA.UI.ViewModels
{
    [DataContract]
    public class MaintenanceInformation : ObservableObject
    {
        private bool _isChecked = false;
        public bool IsChecked { get => _isChecked; set => SetProperty(ref _isChecked, value); }
        private string _name =default(string);
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _maintenanceInformation = default(string);
        [DataMember]
        public string BriefInformation
        {
            get { return _maintenanceInformation; }
            set { SetProperty(ref _maintenanceInformation, value); }
        }
        private string _maintenanceDate = default(string);
        [DataMember]
        public string MaintenanceDate
        {
            get { return _maintenanceDate; }
            set { SetProperty(ref _maintenanceDate, value); }
        }
        private string _maintenanceContent =default(string);
        [DataMember]
        public string MaintenanceContent
        {
            get { return _maintenanceContent; }
            set { SetProperty(ref _maintenanceContent, value); }
        }

        private DateTime _CreateTime = default(DateTime);
        [DataMember]
        public DateTime CreateTime
        {
            get
            {
                return _CreateTime;
            }
            set
            {
                SetProperty(ref _CreateTime, value);
            }
        }

        private string _IconPath = default(string);
        public string IconPath
        {
            get
            {
                return _IconPath;
            }
            set
            {
                SetProperty(ref _IconPath, value);
            }
        }

        /// <summary>
        /// 简介信息
        /// </summary>
        public MaintenanceInformation(string maintenanceInformation,string name, string maintenanceDate, string maintenanceContent, DateTime creatTime)
        {
            // The first argument goes to BriefInformation and the second to Name, so callers must
            // pass the brief text before the name.
            this.Name = name;
            this.BriefInformation = maintenanceInformation;
            this.MaintenanceDate = maintenanceDate;
            this.MaintenanceContent = maintenanceContent;
            this.CreateTime = creatTime;
            // Both constructors set the same fixed icon string. A data-contract deserializer does
            // not run constructors, so a deserialized instance gets no IconPath from here.
            this.IconPath = "about_iconDrawingImage";
        }

        /// <summary>
        /// 基础信息
        /// </summary>
        public MaintenanceInformation(string name, DateTime creatTime)
        {
            // This constructor leaves BriefInformation, MaintenanceDate and MaintenanceContent
            // null.
            this.Name= name;
            this.CreateTime = creatTime;
            this.IconPath = "about_iconDrawingImage";
        }
    }
}
