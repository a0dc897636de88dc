/*
 * Lists system warnings and lets the user either acknowledge them or start an exhaust. The
 * constructor fills the list with five fixed sample entries, which LoadSystemWarningInfos later
 * clears and replaces with entries converted from diagnoses. Confirm sends every listed exception
 * code to SystemAPI as codes to ignore. Vent first asks the controller to exhaust and runs Confirm
 * only on success; otherwise it shows a blocking failure message. Neither command raises a close
 * request here.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Framework
{
    /// <summary>
    /// 系统警告弹窗ViewModel
    /// </summary>
    public class SystemWarningDialogViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// 警告/重要警告信息集合
        /// </summary>
        public ObservableCollection<SystemWarningInfo> WarningInfoList
        {
            get { return _WarningInfoList; }
            set { SetProperty(ref _WarningInfoList, value); }
        }

        private ObservableCollection<SystemWarningInfo> _WarningInfoList = new ObservableCollection<SystemWarningInfo>();

        /// <summary>
        /// 是否为重要警告
        /// </summary>
        public bool IsImportentWarning
        {
            get { return _IsImportentWarning; }
            set { SetProperty(ref _IsImportentWarning, value); }
        }
        private bool _IsImportentWarning = false;

        /// <summary>
        /// 命令：确认
        /// </summary>
        public ICommand ConfirmCommand { get; private set; }

        /// <summary>
        /// 命令：放气
        /// </summary>
        public ICommand VentCommand { get; private set; }

        public SystemWarningDialogViewModel()
        {
            ConfirmCommand = new RelayCommand(Confirm);
            VentCommand = new RelayCommand(Vent);

            // Runs on every construction, so the list holds sample entries until
            // LoadSystemWarningInfos clears it.
            InitSystemWarningInfos();
        }

        /// <summary>
        /// 加载系统警告信息
        /// </summary>
        /// <param name="nngDiagnoses"></param>
        /// <param name="isImportent">是否为重要的警告</param>
        public void LoadSystemWarningInfos(List<NngDiagnosis> nngDiagnoses, bool isImportent = false)
        {
            // Clear comes first, so the constructor's sample entries are dropped. New entries keep
            // the order of nngDiagnoses, and a null argument throws after the clear.
            IsImportentWarning = isImportent;
            WarningInfoList.Clear();
            for (int i = 0; i < nngDiagnoses.Count;i++)
            {
                WarningInfoList.Add(NngMutualInfoHelper.GetSystemWarningInfo(nngDiagnoses[i]));
            }

           
        }

        //测试
        private void InitSystemWarningInfos()
        {
            // Sample titles are looked up by "LiquidDiagnosis_" plus the code; for example, code
            // 201 gives the key "LiquidDiagnosis_201".
            var lang = Configuration.LanguageHelper.LanguageResource;

            // Status text appends CombineMultiLanguage results to the set-point label, joining set
            // point, real pressure and the literal "xxx kPa" and "yyy kPa" values. Each disposal
            // step carries its own number in the text.
            WarningInfoList.Add(new SystemWarningInfo()
            {
                ExceptionCode = 201,
                TitleText = lang[$"LiquidDiagnosis_{201}"],
                StatusText = lang["LiquidDiagnosis_SetPoint"] + CombineMultiLanguage(new List<string>() { lang["Colon"], "xxx kPa" }) + CombineMultiLanguage(new List<string>() { lang["Comma"], lang["LiquidDiagnosis_RealPressure"] }) + CombineMultiLanguage(new List<string>() { lang["Colon"], "yyy kPa" }),

                DisposalTextList = new List<string>()
                {
                    $"1.{lang["LiquidDiagnosis_Disposal_PressureSmall"]}",
                    $"2.{lang["LiquidDiagnosis_Disposal_Leakage"]}",
                    $"3.{lang["LiquidDiagnosis_Disposal_AutoTune"]}",
                    $"4.{lang["LiquidDiagnosis_Disposal_ContactCompany"]}"
                }
            });
            // Code 202 adds a Pin segment with the value "zzz" and lists five disposal steps
            // instead of four.
            WarningInfoList.Add(new SystemWarningInfo()
            {
                ExceptionCode = 202,
                TitleText = lang[$"LiquidDiagnosis_{202}"],
                StatusText = lang["LiquidDiagnosis_SetPoint"] + CombineMultiLanguage(new List<string>() { lang["Colon"], "xxx kPa" }) + CombineMultiLanguage(new List<string>() { lang["Comma"], lang["LiquidDiagnosis_RealPressure"] }) + CombineMultiLanguage(new List<string>() { lang["Colon"], "yyy kPa" }) + CombineMultiLanguage(new List<string>() { lang["Comma"], "Pin" }) + CombineMultiLanguage(new List<string>() { lang["Colon"], "zzz" }),

                DisposalTextList = new List<string>()
                {
                    $"1.{lang["LiquidDiagnosis_Disposal_Lever"]}",
                    $"2.{lang["LiquidDiagnosis_Disposal_Leakage"]}",
                    $"3.{lang["LiquidDiagnosis_Disposal_Pump"]}",
                    $"4.{lang["LiquidDiagnosis_Disposal_AutoTune"]}",
                    $"5.{lang["LiquidDiagnosis_Disposal_ContactCompany"]}"
                }
            });

            // The three code-999 entries use literal text of differing length and cover the
            // visibility flags: status hidden, disposal hidden, and both hidden.
            WarningInfoList.Add(new SystemWarningInfo()
            {
                ExceptionCode = 999,
                TitleText = "ddddddddaedakfheliufhliahfuliufhfhfhfhfhfhfhfhuiaghfgeybbbbbbbal",
                StatusText ="ddddddddaedakfheliufhliahfuliufhfhfhfhfhfhfhfhuiaghfgeybbbbbbbal",
                DisposalTextList = new List<string>()
                {
                    $"1.ddddddddaedakfheliufhliahfuliufhfhfhfhfhfhfhfhuiaghfgeybbbbbbbal",
                    $"2.ddddddddaedakfheliufhliahfuliufhfhfhfhfhfhfhfhuiaghfgeybbbbbbbal"
                },
                IsShowStatus=false
            });

            WarningInfoList.Add(new SystemWarningInfo()
            {
                ExceptionCode = 999,
                TitleText = "ddddddddaedakfheliufhl",
                StatusText = "ddddddddaedakfheliufh",
                DisposalTextList = new List<string>()
                {
                    $"1.ddddddddaedakfheliufhlia",
                    $"2.ddddgeybbbbbbbal"
                },
                IsShowDisposal = false
            });

            WarningInfoList.Add(new SystemWarningInfo()
            {
                ExceptionCode = 999,
                TitleText = "ddddddddaedakfheliufhl",
                StatusText = "ddddddddaedakfheliufh",
                DisposalTextList = new List<string>()
                {
                    $"1.ddddddddaedakfheliufhlia",
                    $"2.ddddgeybbbbbbbal"
                },
                IsShowStatus = false,
                IsShowDisposal = false
            });
        }

        /// <summary>
        /// 确认
        /// </summary>
        private void Confirm()
        {
            // Codes are collected in list order without removing duplicates. With the sample list,
            // 999 is sent three times along with 201 and 202.
            List<int> ignoreCodes = new List<int>();
            for (int i=0;i<WarningInfoList.Count;i++)
            {
                ignoreCodes.Add(WarningInfoList[i].ExceptionCode);
            }
            // The list is not cleared and no close request is raised, so the entries stay shown
            // after confirming.
            SystemAPI.SetIgnoreDiagnosisCode(ignoreCodes);
        }

        /// <summary>
        /// 放气
        /// </summary>
        private void Vent()
        {
            // The bool result of the exhaust command decides which branch runs.
            bool FSO = ControllerAPI.SetExhaust();
            if (!FSO)
            {
                var LR = Configuration.LanguageHelper.LanguageResource;
                // On failure, a modal message is built from the localized "Setting" and "Failed"
                // texts under the "Tip" title. ShowDialog blocks until it is closed, and no codes
                // are sent.
                InformationDialog Dialog = new InformationDialog(LR["Tip"], CombineMultiLanguage(new List<string>() { LR["Setting"], LR["Failed"] }),false);
                Dialog.ShowDialog();
            }
            else
            {
                // Listed codes are reported as ignored only after the exhaust command succeeds.
                Confirm();
            }
        }
    }
}
