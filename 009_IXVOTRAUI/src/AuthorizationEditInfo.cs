/*
 * Holds one authorization entry for editing. CommunityToolkit's source generator turns each
 * [ObservableProperty] field into a public property that raises change notifications, so bound
 * views update when a value changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media;

namespace IXVOTRA.UI;

 public partial class AuthorizationEditInfo : ObservableObject
{
    [ObservableProperty]
    private string _ExpirationLeftDays;

    [ObservableProperty]
    private string _IsAuthorized;

    [ObservableProperty]
    private Brush _AuthorizedColor;

    [ObservableProperty]
    private string _ExpirationDate;

    [ObservableProperty]
    private string _Old_ExpirationDate;

    [ObservableProperty]
    private int _ID;
}
