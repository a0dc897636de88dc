/*
 * Offers one command that asks the user to confirm with a yes/no dialog, then requests a factory
 * data reset through the system API. The outcome is shown in an information dialog whose message
 * and flag follow the boolean that the API returns.
 */
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 恢复出厂设置 ViewModel
    /// </summary>
    public class RestoreFactoryViewModel : WindowViewModelBase
    {
        public ICommand RestoreSettingCommand { get; private set; }

        public RestoreFactoryViewModel()
        {
            RestoreSettingCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(RestoreSetting);

        }

        private void RestoreSetting()
        {
            LanguageResource lanRessource = LanguageHelper.LanguageResource as LanguageResource;
            QuestionDialog dialog = new QuestionDialog((string)lanRessource["RestoreSetting"], (string)lanRessource["IsWantToRestore"], "", "");

            bool? res = dialog.ShowDialog();

            // res.Value is read directly, so the dialog must return true or false; a false answer
            // does nothing.
            if (res.Value)
            {
                // A true result shows RestoreIsDone with a true flag; a false result shows
                // RestoreIsFailed with a false flag.
                bool checkRes = SystemAPI.SetFactoryDataReset();
                if (checkRes)
                {
                    InformationDialog info = new InformationDialog((string)lanRessource["RestoreSetting"], (string)lanRessource["RestoreIsDone"], true);
                    info.ShowDialog();
                }
                else
                {
                    InformationDialog info = new InformationDialog((string)lanRessource["RestoreSetting"], (string)lanRessource["RestoreIsFailed"], false);
                    info.ShowDialog();
                }
            }
        }
    }
}
