/*
 * Holds bindable state: a title, an expansion interface mode that starts as Unknown, and an
 * integer status that starts at 0. The constructor sets nothing, so each value keeps its initial
 * state until something assigns it.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels;

public class SketchMapViewModel : WindowViewModelBase
{
    public string Title
    {
        get { return _Title; }
        set { SetProperty(ref _Title, value); }
    }
    private string _Title = string.Empty;

    public ExpansionInterfaceMode ExpansionInterfaceMode
    {
        get { return _ExpansionInterfaceMode; }
        set { SetProperty(ref _ExpansionInterfaceMode, value); }
    }
    private ExpansionInterfaceMode _ExpansionInterfaceMode = IXVOTRA.UI.ExpansionInterfaceMode.Unknown;

    public int CurrentStatus
    {
        get { return _CurrentStatus; }
        set { SetProperty(ref _CurrentStatus, value); }
    }
    private int _CurrentStatus = 0;

    public ICommand ClickCommand { get; private set; }

    public SketchMapViewModel()
    {
    }
}
