/*
 * Serves the diagnosis and product-information requests of the NNG service. Each handler takes an
 * NngCommMsg, reads or changes the controller held by ServiceManager, and returns a reply model.
 * Product and module data come from the manufacturer config plus whichever liquid or gas board is
 * fitted. Stored diagnosis records are parsed out of text log files, while live ones are read from
 * the in-memory exception dictionary. The setters change the controller's Feature or Board first
 * and only then save the matching config, so an invalid value changes nothing and saves nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysData = IXVOTRA.NngComm.BusinessModel.SysData;
using Xmas12.Message.NNG.CommMsg;
using IXVOTRA.NngComm.BusinessModel;
using Xmas12.Diagnosis;
using System.Diagnostics;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.ConfigCenter;
using Xmas12.OS;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Xmas12.Core;
using Xmas12.Core.Switch;
using Xmas12.Platform.Aaeon;
using System.IO;
using Xmas12.Log;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.NngService.ConfigHelper;
using Xmas12.Business.Pressure;
using IXVOTRA.BLL.Diagnosis;

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {
    	/// <summary>
    	/// Builds the product summary from three sources: the manufacturer product config for host
    	/// identity, the live controller for product ID, medium and board versions, and each online
    	/// pressure module for the module list; the message itself is not read.
    	/// </summary>
    	private static SysData.NngProductInfo GetProductInfo(NngCommMsg msg)
        {
            SysData.NngProductInfo paras = new SysData.NngProductInfo();
            var productInfo = MfrConfigManager.GetProductInfoConfig();
            var boardFeature= MfrConfigManager.GetCommonBoardFeatureConfig();
            paras.Host.Model = productInfo.Model;
            paras.Host.SN = productInfo.SN;
            paras.Host.Tag = productInfo.Tag;
            paras.Host.Name = productInfo.Name;
            paras.Host.FactoryName = productInfo.FactoryName;
            paras.Host.BoardID = productInfo.BoardID;
            paras.Host.ProductID = ServiceManager.Controller.ProductID;
            paras.Host.Medium = ServiceManager.Controller.Feature.Medium;

            // Both bounds must be real numbers; if either is NaN the range shows as "----". For
            // example, lower 0 and upper 10 give "(0~10) " followed by the name of the configured
            // unit.
            if(!double.IsNaN(boardFeature.NominalControlPressureUpper)&& !double.IsNaN(boardFeature.NominalControlPressureLower))
            {
                paras.Host.ControlPressureRange = $"({boardFeature.NominalControlPressureLower}~{boardFeature.NominalControlPressureUpper}) {((Unit)boardFeature.NominalControlPressureUnit).Name}";
            }
            else
            {
                paras.Host.ControlPressureRange = "----";
            }
            
            // The relative path is resolved against the process working directory, and when the
            // file is absent FirmwareVersion keeps whatever default NngProductInfo gives it.
            if (File.Exists("../MPC.exe"))
            {
                paras.Host.FirmwareVersion = $"MPC V" + FileVersionInfo.GetVersionInfo("../MPC.exe")?.ProductVersion;
            }
            paras.Controller.SN = ServiceManager.Controller.Board.SerialNumber;
            paras.Controller.HardWareVersion = ServiceManager.Controller.HardwareVersion.Text;
            paras.Controller.FirmwareVersion = ServiceManager.Controller.FirmwareVersion.Text;

            //设置模块信息
            if (ServiceManager.Controller.Board is LiquidControlBoard board)
            {
                // Only online modules are listed, in a fixed order: PMH, then ATM, then the
                // external module. Each entry copies the module's serial number, software version
                // and, for every pressure functional item, the range text and accuracy as a
                // string.
                if (board.IPMH.IsOnline)
                {
                    // The online check reads the pattern variable, but the data comes from the
                    // LiquidControlBoard singleton.
                    var module = LiquidControlBoard.Instance.IPMH;
                    var item = new SysData.NngProductPM
	                	{
		                    PMType = BoardPMType.PMH,
		                    SN = module.SN,
		                    Version = module.SWVersion.Text,
	                	};            
	                foreach (var range in module.Channel.PressureFunctionalItems)
	                {
		               item.Ranges.Add(new SysData.NngProductPMRange()
		                    	{ RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString() });
	                }
	                paras.Modules.Add(item);
	            }
	            
            	if(ServiceManager.Controller.Board.ATMRefModule.IsOnline )
            	{
            	    var atm = ServiceManager.Controller.Board.ATMRefModule;
                    var atmitem = new SysData.NngProductPM
                    {
                        PMType = BoardPMType.ATM,
                        SN = atm.SN,
                        Version = atm.SWVersion.Text,
                    };
                    foreach (var range in atm.Channel.PressureFunctionalItems)
                    {
                        atmitem.Ranges.Add(new SysData.NngProductPMRange()
                            { RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString() });
                    }
                    paras.Modules.Add(atmitem);
            	}

                // Only the first entry of ExternalModules is reported, as ExtA, even if the board
                // holds more than one.
                if (ServiceManager.Controller.Board.IsExternalModuleOnline)
                {
                    var extermal = ServiceManager.Controller.Board.ExternalModules[0];
                    var extermalPm = new SysData.NngProductPM
                    {
                        PMType = BoardPMType.ExtA,
                        SN = extermal.SN,
                        Version = extermal.SWVersion.Text,
                    };
                    foreach (var range in extermal.Channel.PressureFunctionalItems)
                    {
                        extermalPm.Ranges.Add(new SysData.NngProductPMRange()
                            { RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString() });
                    }
                    paras.Modules.Add(extermalPm);
                }
            }
            else if(ServiceManager.Controller.Board is GasControlBoard gasBoard)
            { 
                // A gas board adds PML between PMH and the reference module, giving the order PMH,
                // PML, reference, external.
                if (gasBoard.IPMH.IsOnline)
                {
                    var module = gasBoard.IPMH;
                    var item = new SysData.NngProductPM
	                	{
		                    PMType = BoardPMType.PMH,
		                    SN = module.SN,
		                    Version = module.SWVersion.Text,
	                	};            
	                foreach (var range in module.Channel.PressureFunctionalItems)
	                {
		               item.Ranges.Add(new SysData.NngProductPMRange()
		                    	{ RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString() });
	                }
	                paras.Modules.Add(item);
	            }
	            if (gasBoard.IPML.IsOnline)
	            {
	                var module = gasBoard.IPML;
                    var item = new SysData.NngProductPM
	                	{
		                    PMType = BoardPMType.PML,
		                    SN = module.SN,
		                    Version = module.SWVersion.Text,
	                	};            
	                foreach (var range in module.Channel.PressureFunctionalItems)
	                {
		               item.Ranges.Add(new SysData.NngProductPMRange()
		                    	{ RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString() });
	                }
	                paras.Modules.Add(item);
	            }
	            
            	if(gasBoard.ATMRefModule.IsOnline )
            	{
            	    var atm = gasBoard.ATMRefModule;
                    var atmitem = new SysData.NngProductPM
                    {
                        PMType = atm.IsInnerModule?BoardPMType.BPM:BoardPMType.ATM,
                        SN = atm.SN,
                        Version = atm.SWVersion.Text,
                    };
                    foreach (var range in atm.Channel.PressureFunctionalItems)
                    {
                        atmitem.Ranges.Add(new SysData.NngProductPMRange()
                            { RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString() });
                    }
                    paras.Modules.Add(atmitem);
            	}

                if (gasBoard.IsExternalModuleOnline)
                {
                    // This reads through ServiceManager.Controller.Board rather than gasBoard, so
                    // it relies on the two being the same object.
                    var extermal = ServiceManager.Controller.Board.ExternalModules[0];
                    var extermalPm = new SysData.NngProductPM
                    {
                        PMType = BoardPMType.ExtA,
                        SN = extermal.SN,
                        Version = extermal.SWVersion.Text,
                    };
                    foreach (var range in extermal.Channel.PressureFunctionalItems)
                    {
                        extermalPm.Ranges.Add(new SysData.NngProductPMRange()
                            { RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString() });
                    }
                    paras.Modules.Add(extermalPm);
                }
            }
            return paras;
        }

        /// <summary>
        /// Lists the root names of every removable drive, sorted by name; if none is present the
        /// list is empty rather than null.
        /// </summary>
        private static SysData.NngUDisks GetUDisks(NngCommMsg msg)
        {
            var paras = new SysData.NngUDisks();
            paras.UDisks = new List<string>();

            DriveInfo.GetDrives().Where(o => o.DriveType == DriveType.Removable)
                          .OrderBy(o => o.Name).ToList()
                          .ForEach(o =>
                          {
                              paras.UDisks.Add(o.Name);
                          });

            return paras;
        }

        /// <summary>
        /// Unlike GetProductInfo, every module slot is added whether online or not. IsOnline tells
        /// the receiver which entries are filled, and offline entries carry no version, SN or
        /// ranges.
        /// </summary>
        private static SysData.NngPMCollection GetPMCabinInfo(NngCommMsg msg)
        {
            SysData.NngPMCollection paras = new SysData.NngPMCollection();
            // Any board that is not a liquid board falls through to the gas layout, which always
            // uses the GasControlBoard singleton.
            if (ServiceManager.Controller.Board is LiquidControlBoard board)
            {
                var moduleH = LiquidControlBoard.Instance.IPMH;
                var itemH = new SysData.NngPMInfo();
                itemH.IsOnline = moduleH.IsOnline;
                itemH.PMType = BoardPMType.PMH;
                if (moduleH.IsOnline)
                {
                    itemH.Version = moduleH.SWVersion.Text;
                    itemH.SN = moduleH.SN;
                    foreach (var range in moduleH.Channel.PressureFunctionalItems)
                    {
                        itemH.Ranges.Add(
                            new SysData.NngPMRangeInfo()
                                {RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString()});
                    }
                }

                paras.PModules.Add(itemH);

                // On a liquid board the fixed order is PMH, then ATM.
                var moduleAtm = ServiceManager.Controller.Board.ATMRefModule;
                var itemAtm = new SysData.NngPMInfo();
                itemAtm.IsOnline = moduleAtm.IsOnline;
                itemAtm.PMType = BoardPMType.ATM;
                if (moduleAtm.IsOnline)
                {
                    itemAtm.Version = moduleAtm.SWVersion.Text;
                    itemAtm.SN = moduleAtm.SN;
                    foreach (var range in moduleAtm.Channel.PressureFunctionalItems)
                    {
                        itemAtm.Ranges.Add(
                            new SysData.NngPMRangeInfo()
                                {RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString()});
                    }
                }

                paras.PModules.Add(itemAtm);
            }
            else
            {
                // On the gas path the fixed order is PMH, PML, then the outer BPM.
                var gas = GasControlBoard.Instance;

                var moduleH = gas.IPMH;
                var itemH = new SysData.NngPMInfo();
                itemH.IsOnline = moduleH.IsOnline;
                itemH.PMType = BoardPMType.PMH;
                if (moduleH.IsOnline)
                {
                    itemH.Version = moduleH.SWVersion.Text;
                    itemH.SN = moduleH.SN;
                    foreach (var range in moduleH.Channel.PressureFunctionalItems)
                    {
                        itemH.Ranges.Add(
                            new SysData.NngPMRangeInfo()
                                {RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString()});
                    }
                }
                paras.PModules.Add(itemH);


                var moduleL = gas.IPML;
                var itemL = new SysData.NngPMInfo();
                itemL.IsOnline = moduleL.IsOnline;
                itemL.PMType = BoardPMType.PML;
                if (moduleL.IsOnline)
                {
                    itemL.Version = moduleL.SWVersion.Text;
                    itemL.SN = moduleL.SN;
                    foreach (var range in moduleL.Channel.PressureFunctionalItems)
                    {
                        itemL.Ranges.Add(
                            new SysData.NngPMRangeInfo()
                                {RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString()});
                    }
                }
                paras.PModules.Add(itemL);

                var moduleAtm = gas.OuterBPM;
                var itemAtm = new SysData.NngPMInfo();
                itemAtm.IsOnline = moduleAtm.IsOnline;
                // The outer BPM is always labelled ATM here, while GetProductInfo labels the gas
                // reference module BPM or ATM by IsInnerModule.
                itemAtm.PMType = BoardPMType.ATM;
                if (moduleAtm.IsOnline)
                {
                    itemAtm.Version = moduleAtm.SWVersion.Text;
                    itemAtm.SN = moduleAtm.SN;
                    foreach (var range in moduleAtm.Channel.PressureFunctionalItems)
                    {
                        itemAtm.Ranges.Add(
                            new SysData.NngPMRangeInfo()
                                {RangeText = range.InnerRange.RangeText, Accuracy = range.InnerRange.Accuracy.ToString()});
                    }
                }

                paras.PModules.Add(itemAtm);
            }

            return paras;
        }

        private static NngBooleanModel GetIsCheckFrontDoor(NngCommMsg msg)
        {
            return new NngBooleanModel(ServiceManager.Controller.Feature.FrontDoor_CheckEnable);
        }
        
        /// <summary>
        /// Stores the flag first and then starts or stops the front door manager, so the manager
        /// sees the new setting. The common board feature config is saved afterwards, and the reply
        /// is always true; exceptions from these calls are not caught here.
        /// </summary>
        private static NngBooleanModel SetIsCheckFrontDoor(NngCommMsg msg)
        {
            var paras = msg.GetNngModel<NngBooleanModel>();
            ServiceManager.Controller.Feature.FrontDoor_CheckEnable = paras.BooleanValue;
            if (paras.BooleanValue)
            {
                FrontDoorManager.Instance.Initialize(ServiceManager.Controller);
            }
            else
            {
                FrontDoorManager.Instance.Uninitialize();
            }
            ControllerConfigHelper.SaveCommonBoardFeatureConfig();

            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Forwards the request to the front door manager and always replies true.
        /// </summary>
        private static NngBooleanModel BreakOpenedWaiting(NngCommMsg msg)
        {
            FrontDoorManager.Instance.BreakOpenedWaiting();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel SetFactoryDataReset(NngCommMsg msg)
        {
            // The reply is whatever boolean Reset returns.
            return new NngBooleanModel(ConfigBackupHelper.Reset(false, true));
        }

        /// <summary>
        /// Reads the users diagnosis folder and orders the records newest first by their parsed
        /// DateTime, which replaces the file-name order GetDiagnosis produced.
        /// </summary>
        private static SysData.NngDiagnosisCollections GetUsersDiagnosis(NngCommMsg msg)
        {
            var result = GetDiagnosis("..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\users");

            result.DiagnosisList = result.DiagnosisList.OrderByDescending(o => o.ExceptionDateTime).ToList();

            return result;
        }
        /// <summary>
        /// Same as the users variant, but reads the factorys folder.
        /// </summary>
        private static SysData.NngDiagnosisCollections GetFactorysDiagnosis(NngCommMsg msg)
        {
            var result = GetDiagnosis("..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\factorys");

            result.DiagnosisList = result.DiagnosisList.OrderByDescending(o => o.ExceptionDateTime).ToList();

            return result;
        }

        /// <summary>
        /// Writes straight to global ConfigDefine state. ToArray stores a separate array, so later
        /// changes to the message list do not reach the stored bytes.
        /// </summary>
        public static NngBooleanModel SetDiagnosisTest(NngCommMsg msg)
        {
            var nngTest = msg.GetNngModel<SysData.NngDiagnosisTest>();
            ConfigDefine.DiagnosisTest = nngTest.IsOpen;
            ConfigDefine.DiagnosisTestExceptionBytes = nngTest.TestValues.ToArray();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Returns the literal path with its doubled separators as written; only GetDiagnosis
        /// normalises it.
        /// </summary>
        private static NngStringModel GetUsersDiagnosticPath(NngCommMsg msg)
        {
            var path = "..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\users";
            return new NngStringModel(path);
        }
        private static NngStringModel GetFactoryDiagnosticPath(NngCommMsg msg)
        {
            var path = "..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\factorys";
            return new NngStringModel(path);
        }
        
        /// <summary>
        /// Parses every file in a directory into diagnosis records. A missing or empty directory
        /// gives an empty collection rather than an error.
        /// </summary>
        private static SysData.NngDiagnosisCollections GetDiagnosis(String filePath)
        {
            var result = new SysData.NngDiagnosisCollections();
            // Splitting on backslash with RemoveEmptyEntries drops the empty pieces between
            // repeated separators, so "..", "..", "..", "Logs", "DiagnosisLogs", "users" are
            // rejoined with the platform's own separator.
            filePath = Path.Combine(filePath.Split('\\', StringSplitOptions.RemoveEmptyEntries));
            
            if (!Directory.Exists(filePath)) return result;

            var filenames =  Directory.GetFiles(filePath).ToList();

            if (filenames.Count < 1) return result;

            // Sorting and then reversing puts the highest file names first, so records are
            // appended in that file order.
            filenames.Sort();
            filenames.Reverse();

            foreach (var f in filenames)
            {
                // Empty or unreadable content is skipped rather than ending the scan of the other
                // files.
                var alldata = CommonMethod.GetStringByFileName(f);

                if (String.IsNullOrEmpty(alldata)) continue;

                // Each file may hold many records separated by a line of asterisks, and each
                // record is a set of "Key: value" lines.
                var lastestExceptions = alldata.Split("********************************", StringSplitOptions.RemoveEmptyEntries);

                foreach (var lastestException in lastestExceptions)
                {
                    var exceptionNumber = 0;
                    TriggerType exceptionTriggerType;
                    DateTime exceptionDattime;
                    List<String> exceptionParams =null;
                    // A record is kept only if it has an integer ErrorCode, a TriggerType of "+"
                    // or "-", and a parsable DateTime; any failure skips just that record.
                    // Example: the lines "ErrorCode: 12", "TriggerType: +" and "Params: a^b" plus
                    // a valid DateTime line give code 12, Increased, and params a and b.
                    var lastestExceptionItems = lastestException.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
                    // ErrorCode is matched without a trailing space and the value is trimmed, so
                    // "ErrorCode:12" and "ErrorCode: 12" both parse.
                    if (Int32.TryParse(lastestExceptionItems.FirstOrDefault(o => o.StartsWith("ErrorCode:"))?.Replace("ErrorCode:", "").Trim(), out exceptionNumber)) { }
                    else continue;

                    // TriggerType is stripped together with its following space, so a line without
                    // that space keeps its prefix, falls to the default case and is skipped.
                    var exceptionTriggerTypeString = lastestExceptionItems.FirstOrDefault(o => o.StartsWith("TriggerType:"))?.Replace("TriggerType: ", "").Trim();
                    switch (exceptionTriggerTypeString)
                    {
                        case "+":
                        {
                            exceptionTriggerType = TriggerType.Increased;
                            // Params are read only for "+" records and split on "^" with empty
                            // parts dropped; a missing Params line leaves null.
                            exceptionParams=lastestExceptionItems.FirstOrDefault(o => o.StartsWith("Params: "))?.Replace("Params: ", "").Trim().Split("^", StringSplitOptions.RemoveEmptyEntries).ToList();
                            break;
                        }
                        case "-":
                        {
                            // Disappeared records never read Params, so they end with an empty
                            // list.
                            exceptionTriggerType = TriggerType.Disappeared;
                            break;
                        }
                        default:
                        {
                            continue;
                        }
                    }


                    if (DateTime.TryParse(lastestExceptionItems.FirstOrDefault(o => o.StartsWith("DateTime:"))?.Replace("DateTime: ", "").Trim(), out exceptionDattime)) { }
                    else continue;


                    result.DiagnosisList.Add(new SysData.NngDiagnosis()
                    {
                        ExceptionCode = exceptionNumber,
                        ExceptionDateTime = exceptionDattime,
                        ExceptionTriggerType = exceptionTriggerType,
                        ExceptionParams = exceptionParams??new List<string>(),
                    });
                }
            }
            
            return result;
        }


        /// <summary>
        /// Enum.TryParse accepts any numeric string, even one matching no member, so IsDefined is
        /// needed as well; for example 99 parses but is rejected unless PressureMedium defines it.
        /// Only an accepted value is stored and saved.
        /// </summary>
        private static NngBooleanModel SetPressureMedium(NngCommMsg msg)
        {
            var paras = msg.GetNngModel<NngIntgerModel>();
            var bRes = false;
            PressureMedium medium;
            if (Enum.TryParse(paras.IntgerValue.ToString(), out  medium) &&
                Enum.IsDefined(typeof(PressureMedium), medium))
            {
                ServiceManager.Controller.Feature.Medium = medium;
                ControllerConfigHelper.SaveCommonBoardFeatureConfig();
                bRes = true;
            }
            return new NngBooleanModel(bRes);
        }

        /// <summary>
        /// Returns the medium as its underlying integer, the same form SetPressureMedium accepts.
        /// </summary>
        private static NngIntgerModel GetPressureMedium(NngCommMsg msg)
        {
            var result = (int)ServiceManager.Controller.Feature.Medium;
            return new NngIntgerModel(result);
        }

        /// <summary>
        /// Passes the single byte from the message to SystemPubService and always replies true.
        /// </summary>
        private static NngBooleanModel ProcessDiagnosticUIOpen(NngCommMsg msg)
        {
            var paras = msg.GetNngModel<NngByteModel>();
            SystemPubService.ProcessDiagnosticUIOpen(paras.ByteValue);
            
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// Puts the controller back in measurement state and sets the live data running mode to 0
        /// before telling SystemPubService the UI has closed. Always replies true.
        /// </summary>
        private static NngBooleanModel ProcessDiagnosticUIClose(NngCommMsg msg)
        { 
            ServiceManager.Controller.SetMeasure(); // 进入测量状态  
            ServiceManager.Controller.Board.LiveDataRunningMode = 0;

            SystemPubService.ProcessDiagnosticUIClose();

            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Takes no parameters from the message and always replies true.
        /// </summary>
        private static NngBooleanModel ProcessDiagnosticUIStartOrStop(NngCommMsg msg)
        {
            SystemPubService.ProcessDiagnosticUIStartOrStop();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Takes a snapshot of the current in-memory exceptions rather than the log files. Each one
        /// is marked Increased, null params become an empty list, and the order follows the
        /// dictionary's enumeration with no date sort.
        /// </summary>
        private static SysData.NngDiagnosisCollections GetFactoryDiagnosticLiveData(NngCommMsg msg)
        {
            var result = new SysData.NngDiagnosisCollections();
            var list = LiveDiagnosis.ExceptionMgr.ExceptionDictionary;
            
            foreach (var item in list)
            {
                result.DiagnosisList.Add(new SysData.NngDiagnosis()
                {
                    ExceptionCode = item.Value.ErrorCode,
                    ExceptionParams = item.Value.Params?.ToList() ?? new List<string>(),
                    ExceptionDateTime = item.Value.ExceptionDateTime,
                    ExceptionTriggerType = TriggerType.Increased,
                });
            }
            return result;
        }

        /// <summary>
        /// Validates the same way as SetPressureMedium, but sets the board's SwitchCategory and
        /// saves the switch config rather than the board feature config; a rejected value leaves
        /// both unchanged and replies false.
        /// </summary>
        private static NngBooleanModel SetPressureSwitchCategory(NngCommMsg msg)
        {
            bool breSult = false;
            var paras=msg.GetNngModel<NngIntgerModel>();
            SwitchCategory switchCategory;
            if (Enum.TryParse(paras.IntgerValue.ToString(), out switchCategory) &&
                Enum.IsDefined(typeof(SwitchCategory), switchCategory))
            {
                ServiceManager.Controller.Board.SwitchCategory = switchCategory;
                breSult = true;
                ExtendInterfaceConfigHelper.SaveSwitchConfig();
            }
            else
            {
                breSult= false;
            }
            return new NngBooleanModel(breSult);
        }
    }
}
