/*
 * Edits a list of set point texts through a numeric keyboard limited to the step's lower and upper
 * values. Edits go to a copy in SetPoints, so the list passed in is never changed. Save replaces
 * _DataInfos with a new list of the edited points and closes with true. Without Save, _DataInfos
 * still refers to the caller's original list.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.UI.MasterStyle;
using MaterialDesignThemesBase;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Edits the custom points of an automatic step program, each inside the step range. On
    /// Save the caller reads _DataInfos and sends the points to the back end.
    /// </summary>
    public class SetPointsViewModel : WindowViewModelBase
    {
        private readonly double _Lower;
        private readonly double _Upper;
        private readonly string _UnitText;

        /// <summary>
        /// Public field the caller reads after the window closes. It is the caller's own list until
        /// Save assigns a new one.
        /// </summary>
        public List<string> _DataInfos;

        public ObservableCollection<string> SetPoints { get; }

        public string RangeText { get; }

        public ICommand AddPointCommand { get; }
        public ICommand EditPointCommand { get; }
        public ICommand DeletePointCommand { get; }

        public SetPointsViewModel(List<string> setPoints, double lower, double upper, string unitText)
        {
            _Lower = lower;
            _Upper = upper;
            _UnitText = unitText;
            _DataInfos = setPoints;
            // A copy, so adding, editing and deleting never touch the caller's list directly.
            SetPoints = new ObservableCollection<string>(setPoints);
            // For example, lower 0, upper 100 and unit kPa give "0 ~ 100 kPa".
            RangeText = $"{lower} ~ {upper} {unitText}";
            AddPointCommand = new RelayCommand(AddPoint);
            EditPointCommand = new RelayCommand<int>(EditPoint);
            DeletePointCommand = new RelayCommand<int>(DeletePoint);
        }

        /// <summary>
        /// Asks for a point inside the range; null when the keyboard is cancelled.
        /// </summary>
        private string? InputPoint(string current)
        {
            var keyboard = new DigitalKeyboard(LanguageHelper.LanguageResource["SetPoint"], new ValueRangeType(_Lower, _Upper, _UnitText), current);
            // The keyboard's text is used as returned, without parsing here.
            return keyboard.ShowDialog() == true ? keyboard.ReturnValue : null;
        }

        private void AddPoint()
        {
            string? point = InputPoint(string.Empty);
            if (point != null) SetPoints.Add(point);
        }

        private void EditPoint(int index)
        {
            // Indexes outside the list are ignored.
            if (index < 0 || index >= SetPoints.Count) return;
            string? point = InputPoint(SetPoints[index]);
            // A cancelled keyboard keeps the old point.
            if (point != null) SetPoints[index] = point;
        }

        private void DeletePoint(int index)
        {
            // Indexes outside the list are ignored here too.
            if (index >= 0 && index < SetPoints.Count) SetPoints.RemoveAt(index);
        }

        public override void Save()
        {
            // ToList takes a snapshot, so later changes to SetPoints do not reach _DataInfos.
            _DataInfos = SetPoints.ToList();
            RaiseCloseRequest(true);
        }
    }
}
