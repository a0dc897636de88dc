/*
 * Answers request-reply messages by method name. Each handler takes an NngCommMsg, reads its
 * payload model where one is needed, calls a shared singleton such as
 * AuthorizationExpirationManager.Entity, ServiceManager or a diagnosis object, and returns an Nng
 * model as the reply. The screen-check handlers start or kill an external process, keep test
 * results in a static array, and pass test commands to ScreenCheckPubService, which publishes them
 * as topics. InitializeSCRepMgr hooks these handlers into RepService. RepService only creates its
 * Rep instance when RepService.Entity is first read, so that must happen before registration.
 */
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.CommMsg.Enums;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;

using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.Diagnosis;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.Common;
using IXVOTRA.ConfigCenter;
using IXVOTRA.DataCenter;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Common.Enum;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using IXVOTRA.BLL.App.Steps;
using Xmas12.Business.PressureModule;
using Xmas12.Log;
using System.IO;
using System.Linq.Expressions;
using Xmas12.Diagnosis;
using Xmas12.Platform.Aaeon;
using IXVOTRA.BLL.AuthoriaztionManager;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        public RepMgr()
        {

        }
        private static NngBooleanModel SetSwitchValueRest(NngCommMsg msg)
        {
            // The message content is ignored, and the reply is true once the reset call returns.
            ServiceManager.Controller.Board.SwitchAction.Reset();
            return new NngBooleanModel(true);
        }

        private static NngIntgerModel GetPowerOnSeflTestProgress(NngCommMsg msg)
        {
            var systemInfo = ServiceManager.DelGetSystemInfo();
            // Progress is capped at 100, so a reported 120 is sent as 100. Values at or below 100,
            // negatives included, pass through unchanged.
            NngIntgerModel nav = new NngIntgerModel(systemInfo.PowerOnSeflTestProgress > 100 ? 100 : systemInfo.PowerOnSeflTestProgress);
            return nav;
        }
        #region 授权码过期功能


        /// <summary>
        /// 获取IDCode，需要传入授权状态、SN和型号
        /// </summary>
        private static NngStringModel GetAuthorizationIDCode(NngCommMsg arg)
        {
            var model = arg.GetNngModel<NngAuthorizationID>();
            string authorizationCode = string.Empty;
            // With no payload model the reply is an empty string, and the manager is not called.
            if (model != null)
            {
                authorizationCode = AuthorizationExpirationManager.Entity.GetIDCode(model.IsAuthorized, model.SN, model.Model);
            }
            return new NngStringModel(authorizationCode);
        }

        /// <summary>
        /// 获取授权码，需要传入用户输入的IDCode
        /// </summary>
        private static NngStringModel GetAuthorizationID(NngCommMsg arg)
        {
            var model = arg.GetNngModel<NngStringModel>();
            string authorizationCode = string.Empty;
            if (model != null)
            {
                // The user-entered IDCode is passed as is. A missing payload gives an empty reply.
                authorizationCode= AuthorizationExpirationManager.Entity.GetAuthorizationCode(model.StringValue);
            }
            return new NngStringModel(authorizationCode);
        }
        /// <summary>
        /// 是否需要弹出过期提示窗口
        /// 输入值没有要求，随便输入
        /// </summary>
        private static NngBooleanModel IsNeedAuthorizationPrompt(NngCommMsg arg)
        {
            // The argument is not read, so any payload works.
            return new NngBooleanModel(AuthorizationExpirationManager.Entity.isNeedPrompt);
        }
        /// <summary>
        /// 是否需要输入授权密码
        /// </summary>
        private static NngBooleanModel IsNeedAuthorizationPassword(NngCommMsg arg)
        {
            return new NngBooleanModel(AuthorizationExpirationManager.Entity.IsNeedPassword);
        }
        /// <summary>
        /// 重置授权日期，
        /// intvalue == 0 :全部更新，1~5 :更新对应的一项
        /// </summary>
        private static NngBooleanModel ResetAuthorizationDate(NngCommMsg arg)
        {
            var model = arg.GetNngModel<NngIntgerModel>();
            // Payload 0 resets every date. Values 1 to 5 pick one slot by zero-based index, so 3
            // resets index 2. Any other value changes nothing but still replies true.
            if (model.IntgerValue == 0)
            {
                AuthorizationExpirationManager.Entity.ResetAllDate();
            }
            else if (model.IntgerValue <= 5 && model.IntgerValue >0)
            {
                AuthorizationExpirationManager.Entity.ResetSingleDate(model.IntgerValue - 1);
            }
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// 读取过期相关的信息
        /// </summary>
        private static NngAuthorizationInfo ReadAuthorizationInfo(NngCommMsg arg)
        {
            NngAuthorizationInfo info = new NngAuthorizationInfo();
            AuthorizationExpirationManager manager = AuthorizationExpirationManager.Entity;
            info.AuthorizedDates = new List<DateTime>();
            info.Old_AuthorizedDates = new List<DateTime>();
            info.AuthorizedList = new List<bool>();
            // The three lists are filled with the same index i, one entry per dtList entry, so
            // position k in each list describes the same date slot.
            for (int i = 0; i < manager.dtList.Count; i++)
            {
                info.AuthorizedDates.Add(manager.GetDateByNumber(i));
                info.Old_AuthorizedDates.Add(manager.GetOldDateByNumber(i));
                info.AuthorizedList.Add(manager.GetDateAuthorizedState(i));
            }
            // The prompt threshold, enable flag and prompt state are copied after the per-date
            // lists.
            info.minLeftDays = manager.MinUnauthorizedToPrompt;
            info.Enabled = manager.Enable;
            info.isNeedPrompt = manager.isNeedPrompt;
            return info;
        }
        /// <summary>
        /// 输入授权信息，用于保存， 如果是时间就是授权时间
        /// </summary>
        private static NngBooleanModel SetAuthorizationInfo(NngCommMsg arg)
        {
            var info = arg.GetNngModel<NngAuthorizationInfo>();
            AuthorizationExpirationManager manager = AuthorizationExpirationManager.Entity;
            // The date at payload index i is written to slot i for every slot in dtList. The
            // payload's AuthorizedDates must hold at least dtList.Count entries.
            // Old_AuthorizedDates and AuthorizedList in the payload are not read.
            for (int i = 0; i < manager.dtList.Count; i++)
            {
                manager.SetDateByNumber(i,info.AuthorizedDates[i]);
            }
            // Enabled is applied after all dates have been written.
            manager.Enable = info.Enabled;
            return new NngBooleanModel(true);

        }
        private static NngBooleanModel AuthorizeRemindDate(NngCommMsg arg)
        {
            AuthorizationExpirationManager manager = AuthorizationExpirationManager.Entity;
            // The reply is true whatever the manager does with the prompt date.
            manager.AuthorizePromptDate();
            return new NngBooleanModel(true);
        }
        private static NngProductAuthorizationInfo GetProductAuthorizationInfo(NngCommMsg arg)
        {
            AuthorizationExpirationManager manager = AuthorizationExpirationManager.Entity;
            // Returns the same prompt fields as ReadAuthorizationInfo plus the password flag,
            // without the per-date lists.
            return new NngProductAuthorizationInfo
            {
                IsNeedPassword = manager.IsNeedPassword,
                IsNeedPrompt = manager.isNeedPrompt,
                MinUnauthorizedToPrompt = manager.MinUnauthorizedToPrompt,
            };
        }
        #endregion


        private static NngBooleanModel SetIgnoreDiagnosisCode(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngListIntgerModel>();
            NngBooleanModel nav;
            // A missing model or list replies false and adds no codes.
            if (model == null || model.ListIntgerValue == null)
            {
                nav = new NngBooleanModel(false);
            }
            else
            {

                // Code 200 clears the liquid over-target flag only on a liquid-control board. Code
                // 300 clears the gas flag only when the board is not liquid control. Either code
                // is still added to the ignore list on the other board type.
                if (model.ListIntgerValue.Contains(200))
                {
                    if (ServiceManager.Controller.Board.IsLiquidControl)
                    {
                        LiquidDiagnosis.InnerLiquidDiagnosis.ResetOverTargetTriggeredFlag();
                    }
                }
                if (model.ListIntgerValue.Contains(300))
                {
                    if (!ServiceManager.Controller.Board.IsLiquidControl)
                    {
                        GasDiagnosis.InnerGasDiagnosis.ResetOverTargetTriggeredFlag();
                    }
                }
                foreach (int item in model.ListIntgerValue)
                {
                    // Codes already present are skipped, so [200, 200] adds 200 once.
                    if (!ServiceManager.IgnoreDiagnosisCode.Exists(o => o == item))
                    {
                        ServiceManager.IgnoreDiagnosisCode.Add(item);
                    }
                };
                nav = new NngBooleanModel(true);
            }
            return nav;
        }

        private static NngBooleanModel SetBgLogo(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngStringModel>();
            // The logo name from the payload is joined with the logo directory and the configured
            // suffix.
            var logoFile = Path.Combine(ConfigDefine.LogoDirectory, model.StringValue + ConfigDefine.LogoFileSuffix);
            var result = false;
            // A missing source logo replies false, and nothing is created or copied.
            if (File.Exists(logoFile))
            {
                var distFile = ServiceManager.GetSystemLogoFile();
                var fileDir = Path.GetDirectoryName(distFile);
                // The target directory is created first so the copy has somewhere to land.
                if(!Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }
                result = CommonMethod.FileCopy(logoFile, distFile);
            }
            
            return new NngBooleanModel(result);
        }

        #region 屏幕检测

        /// <summary>
        /// The array below takes its length from this count when the type initializes.
        /// ReadTestResult and WriteTestResult copy exactly ScreenCheckCount elements, so the count
        /// and the array length must stay equal.
        /// </summary>
        public static int ScreenCheckCount= 4;
        public static int[] ScreenCheckResult = new int[ScreenCheckCount];

        /// <summary>
        /// Nine handlers are registered. MethodName.MenuPage maps to GoBack.
        /// </summary>
        public static void InitializeSCRepMgr()
        {
            RepService.RegisterMessageHandler(MethodName.StartUpScreenCheck, StartUpScreenCheck);
            RepService.RegisterMessageHandler(MethodName.ShutdownScreenCheck, ShutdownScreenCheck);
            RepService.RegisterMessageHandler(MethodName.MenuPage, GoBack);
            RepService.RegisterMessageHandler(MethodName.LightTest, LightTest);
            RepService.RegisterMessageHandler(MethodName.AudioTest, AudioTest);
            RepService.RegisterMessageHandler(MethodName.DeadPixelsTest, DeadPixelsTest);
            RepService.RegisterMessageHandler(MethodName.TouchTest, TouchTest);
            RepService.RegisterMessageHandler(MethodName.ReadTestResult, ReadTestResult);
            RepService.RegisterMessageHandler(MethodName.WriteTestResult, WriteTestResult);
        }

        private static NngBooleanModel StartUpScreenCheck(NngCommMsg arg)
        {
            try
            {
                // The executable is started from its own directory with no window and with
                // standard output redirected. BeginOutputReadLine begins asynchronous reading of
                // that output.
                Process process = new Process();
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = ConfigDefine.ScreenCheckPath + "//MPC.ScreenCheck.exe";
                process.StartInfo.WorkingDirectory = ConfigDefine.ScreenCheckPath;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                process.BeginOutputReadLine();
                LogHelper.Info("FileName =" + process.StartInfo.FileName);
                LogHelper.Info("Arguments =" + process.StartInfo.Arguments);
            }
            catch (Exception ex)
            {
                LogHelper.Info("Exception =" + ex.Message);
            }
            LogHelper.Info("StartUpgrade end ");
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel ShutdownScreenCheck(NngCommMsg arg)
        {
            string processName = "MPC.ScreenCheck";
            foreach (Process process in Process.GetProcesses())
            {
                // The match is a case-insensitive substring, so every process whose name contains
                // the check name is killed. WaitForExit blocks until each one ends. A failure on
                // one process is logged and the loop moves on.
                if (process.ProcessName.ToUpper().Contains(processName.ToUpper()))
                {
                    try
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }
            }
            return new NngBooleanModel(true);
        }

        private static NngIntgerArrayModel ReadTestResult(NngCommMsg arg)
        {
           
            // A new array receives a copy of the results, so the reply does not share the static
            // array.
            NngIntgerArrayModel nav = new NngIntgerArrayModel(ScreenCheckCount);
            Array.Copy(ScreenCheckResult, nav.IntgerArrayValue, ScreenCheckCount);
            return nav;
        }
        private static NngBooleanModel WriteTestResult(NngCommMsg arg)
        {
            var model = arg.GetNngModel<NngIntgerArrayModel>();
            // The incoming array must hold at least ScreenCheckCount values. Extra values are
            // ignored, and all stored slots are overwritten.
            Array.Copy(model.IntgerArrayValue, ScreenCheckResult, ScreenCheckCount);
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel TouchTest(NngCommMsg arg)
        {
            // The reply is true as soon as the topic is published. It does not wait for any
            // subscriber.
            ScreenCheckPubService.ScreenCheckTouchTest();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel DeadPixelsTest(NngCommMsg arg)
        {
            ScreenCheckPubService.ScreenCheckDeadPixelsTest();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel AudioTest(NngCommMsg arg)
        {
            ScreenCheckPubService.ScreenCheckAudioTest();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel LightTest(NngCommMsg arg)
        {
            ScreenCheckPubService.ScreenCheckLightTest();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel GoBack(NngCommMsg arg)
        {
            ScreenCheckPubService.ScreenCheckGoHomepage();
            return new NngBooleanModel(true);
        }

        #endregion


    }
}
