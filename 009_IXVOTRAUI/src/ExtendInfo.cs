/*
 * Bindable item that holds one displayed entry: its type, tag, sort position, short and full
 * names, unit and value text, plus flags for colour, border, check state, tooltip, an optional
 * switch and whether it is enabled. Each setter goes through ObservableObject.SetProperty, which
 * stores the value and raises PropertyChanged only when the new value differs from the old one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;
using System;

namespace IXVOTRA.UI
{
    public class ExtendInfo: ObservableObject
    {
        private ExtendInfoType _Type;
        private string _Tag;
        private int _SortIndex;
        private string _Name;
        private string _FullName;
        private string _Unit;
        private string _Value;

        /// <summary>
        /// 运行控制-维护
        /// </summary>
        public ExtendInfoType Type
        {
            get { return _Type; }
            set { SetProperty(ref _Type, value); }
        }

        public string Tag
        {
            get { return _Tag; }
            set { SetProperty(ref _Tag, value); }
        }

        public int SortIndex
        {
            get { return _SortIndex; }
            set { SetProperty(ref _SortIndex, value); }
        }

        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        public string FullName
        {
            get { return _FullName; }
            set { SetProperty(ref _FullName, value); }
        }

        public string Unit
        {
            get { return _Unit; }
            set { SetProperty(ref _Unit, value); }
        }

        public string Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }

        /// <summary>
        /// Holds the colour as a string that is passed through unchanged. It starts as "#333333".
        /// </summary>
        public string ValueColor
        {
            get { return _ValueColor; }
            set { SetProperty(ref _ValueColor, value); }
        }

        public bool IsShowBorder
        {
            get { return _IsShowBorder; }
            set { SetProperty(ref _IsShowBorder, value); }
        }

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }

        public bool IsShowTip
        {
            get { return _IsShowTip; }
            set { SetProperty(ref _IsShowTip, value); }
        }

        public bool IsHaveSwitch
        {
            get { return _IsHaveSwitch; }
            set { SetProperty(ref _IsHaveSwitch, value); }
        }

        public bool IsOpen
        {
            get { return _IsOpen; }
            set { SetProperty(ref _IsOpen, value); }
        }

        /// <summary>
        /// The texts for the open and closed positions of the optional switch. Both start empty,
        /// and they are stored independently of IsOpen, which is not derived from them.
        /// </summary>
        public string SwitchOpenValue
        {
            get { return _SwitchOpenValue; }
            set { SetProperty(ref _SwitchOpenValue, value); }
        }

        public string SwitchCloseValue
        {
            get { return _SwitchCloseValue; }
            set { SetProperty(ref _SwitchCloseValue, value); }
        }

        public bool IsEnable
        {
            get { return _IsEnable; }
            set { SetProperty(ref _IsEnable, value); }
        }

        /// <summary>
        /// Field initializers run before the constructor, wherever they appear in the class. A new
        /// item therefore starts bordered and enabled, with no check, tip or switch, and with its
        /// switch closed.
        /// </summary>
        private string _ValueColor = "#333333";
        private bool _IsShowBorder = true;
        private bool _IsChecked = false;
        private bool _IsShowTip = false;
        private bool _IsHaveSwitch = false;
        private bool _IsOpen = false;
        private string _SwitchOpenValue = string.Empty;
        private string _SwitchCloseValue = string.Empty;
        private bool _IsEnable = true;
    }
}
