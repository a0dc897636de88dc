/*
 * Setting window that builds a SetPointsViewModel from the caller's list of set-point strings
 * after the markup is loaded.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Backup;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.Views.Backup;

public partial class SetPointsWindow : SettingWindow
{
    public SetPointsWindow(List<string> setPoints)
        : base(false)
    {
        this.InitializeComponent();
        this._ViewModel = new SetPointsViewModel(setPoints);
    }
}
