/*
 * Turns a diagnosis record from the controller into display-ready warning text, and looks up
 * localized error messages by numeric code. GetSystemWarningInfo copies the code and time first
 * and returns early when the trigger type is Disappeared. On liquid-control devices it then builds
 * a status line from up to three parameters. A switch on the exception code then picks a localized
 * title and numbered disposal steps, and for codes 300 and above it usually replaces the status
 * line through GetWarningParamsText. Both status builders join their pieces with
 * CombineMultiLanguage, which puts a space between pieces except in Chinese and Japanese cultures.
 * The resource dictionary and culture are read fresh on each call, and no state is kept between
 * calls.
 */
using IXVOTRA.NngComm.BusinessModel.SysData;
using System.Collections.Generic;
using System.Linq;

namespace Framework
{
    /// <summary>
    /// All members are static, so callers use the class name directly and no instance holds data
    /// between calls.
    /// </summary>
    public class NngMutualInfoHelper
    {
        /// <summary>
        /// 系统警告代码说明
        /// </summary>
        /// <param name="nngDiagnosis"></param>
        /// <returns></returns>
        public static SystemWarningInfo GetSystemWarningInfo(NngDiagnosis nngDiagnosis)
        {
            // Each call builds a new result object. Any property not assigned on the path taken
            // keeps whatever default SystemWarningInfo gives it.
            SystemWarningInfo systemWarningInfo = new SystemWarningInfo();
            // The resource dictionary is fetched once per call and used for every lookup below, so
            // a language change between calls shows up on the next call.
            var langResource = Configuration.LanguageHelper.LanguageResource;
            // Code and time are copied before the trigger check, so even a Disappeared result
            // carries both.
            systemWarningInfo.ExceptionCode = nngDiagnosis.ExceptionCode;
            systemWarningInfo.TimeText = nngDiagnosis.ExceptionDateTime.ToString();

            // For a Disappeared trigger only the title is set, from the "Remove" key, and both
            // flags are cleared. The method returns before the status and switch logic, so
            // StatusText and DisposalTextList stay unassigned whatever the code is.
            if (nngDiagnosis.ExceptionTriggerType== IXVOTRA.Common.Enum.TriggerType.Disappeared)
            {
                systemWarningInfo.TitleText = langResource["Remove"];
                systemWarningInfo.IsShowStatus = false;
                systemWarningInfo.IsShowDisposal = false;
                return systemWarningInfo;
            }

            // This is a provisional value. The default case of the switch below sets it back to
            // false for codes that have no case.
            systemWarningInfo.IsShowStatus = nngDiagnosis.ExceptionParams.Count > 0;
            // This block runs for every code, not just those in the 2xx range. For switch cases
            // that call GetWarningParamsText, its StatusText is overwritten later. For codes
            // 200–271, 320 and 321 it is the final status. For codes with no case it is kept, but
            // IsShowStatus ends up false.
            if (IXVOTRA.NngClient.API.ControllerAPI.IsLiquidControl)
            {
                // StatusText is assigned only inside the params check below, so with zero
                // parameters the property is never touched here.
                string statusText = string.Empty;
                if (nngDiagnosis.ExceptionParams.Count > 0)
                {
                    // Code 209 labels the first parameter with the "RunningInfo_Ac" text, and
                    // every other code uses "LiquidDiagnosis_SetPoint".
                    if (nngDiagnosis.ExceptionCode == 209)
                    {
                        // The label is concatenated directly, with no separator, to the
                        // colon-value pair. If Colon maps to ":" and the culture is English, a
                        // first parameter "10" gives label + ": 10"; under zh-Hans it gives label
                        // + ":10".
                        statusText = langResource["RunningInfo_Ac"] + CombineMultiLanguage(
                        new List<string> { langResource["Colon"], nngDiagnosis.ExceptionParams[0] });
                    }
                    else
                    {
                        // The same layout as the 209 branch, only with the set-point label in
                        // front of the first parameter.
                        statusText = langResource["LiquidDiagnosis_SetPoint"] + CombineMultiLanguage(
                        new List<string> { langResource["Colon"], nngDiagnosis.ExceptionParams[0] });
                    }
                    
                    // The second parameter is labeled as overpressure for code 200 and as real
                    // pressure for all other codes.
                    if (nngDiagnosis.ExceptionParams.Count > 1)
                    {
                        if (nngDiagnosis.ExceptionCode == 200)
                        {
                            // Each extra field is added as two joined pairs: comma then label,
                            // then colon then value. With Comma "," and Colon ":" in an English
                            // culture, parameters "10","12" give SetPoint + ": 10, " + label + ":
                            // 12".
                            statusText = statusText + CombineMultiLanguage(new List<string> { langResource["Comma"], langResource["LiquidDiagnosis_OverpressurePressure"] })
                            + CombineMultiLanguage(new List<string> { langResource["Colon"], nngDiagnosis.ExceptionParams[1] });
                        }
                        else
                        {
                            statusText = statusText + CombineMultiLanguage(new List<string> { langResource["Comma"], langResource["LiquidDiagnosis_RealPressure"] })
                            + CombineMultiLanguage(new List<string> { langResource["Colon"], nngDiagnosis.ExceptionParams[1] });
                        }

                        // The third parameter gets the literal "Pin" label, which is not looked up
                        // in the resources, so it reads the same in every language. Parameters
                        // after the third are not shown.
                        if (nngDiagnosis.ExceptionParams.Count > 2)
                        {
                            statusText = statusText + CombineMultiLanguage(new List<string> { langResource["Comma"], "Pin" })
                                + CombineMultiLanguage(new List<string> { langResource["Colon"], nngDiagnosis.ExceptionParams[2] });
                        }
                    }

                    // The status is stored only when at least one parameter exists. With no
                    // parameters, the earlier IsShowStatus assignment is already false.
                    systemWarningInfo.StatusText = statusText;
                }
            }

            // Each listed case builds its title key from a prefix plus the code and then either
            // assigns numbered disposal steps or hides them. Codes not listed fall to the default
            // case.
            switch (nngDiagnosis.ExceptionCode)
            {
                case 200:
                    {
                        // 200.ToString() makes the key "LiquidDiagnosis_200". Liquid codes in the
                        // 2xx range use this prefix, and codes from 300 up use "GasDiagnosis_".
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 200.ToString()];
                        // Step numbers are literal prefixes joined directly to the localized text,
                        // so the first entry is "1." followed by the resource text with no space
                        // added. Several liquid cases reuse GasDiagnosis_ resource keys for the
                        // last step.
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_AutoTune"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 201:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 201.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_PressureSmall"],
                            "2." + langResource["LiquidDiagnosis_Disposal_Leakage"],
                            "3." + langResource["LiquidDiagnosis_Disposal_AutoTune"],
                            "4." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 202:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 202.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_Lever"],
                            "2." + langResource["LiquidDiagnosis_Disposal_Leakage"],
                            "3." + langResource["LiquidDiagnosis_Disposal_Pump"],
                            "4." + langResource["LiquidDiagnosis_Disposal_AutoTune"],
                            "5." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 203:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 203.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_Leakage"],
                            "2." + langResource["LiquidDiagnosis_Disposal_AutoTune"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 204:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 204.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_Leakage"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 209:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 209.ToString()];
                        // Live controller data is queried at call time. Whether the
                        // accumulator-inflation step appears depends on the device state when the
                        // warning is shown, not when it was raised.
                        if (IXVOTRA.NngClient.API.ControllerAPI.GetLiveData().AccumulatoInflationEnable)
                        {
                            systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_AccumulatorInflation"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        }
                        else
                        {
                            // Without accumulator inflation enabled, only the single
                            // refer-to-manual step is listed, numbered 1.
                            systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        }
                        
                        break;
                    }
                case 214:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 214.ToString()];
                        // Codes 214, 215 and 216 assign only a title and hide disposal. No
                        // DisposalTextList is set, and any status from the liquid block stays.
                        systemWarningInfo.IsShowDisposal = false;
                        break;
                    }
                case 215:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 215.ToString()];
                        systemWarningInfo.IsShowDisposal = false;
                        break;
                    }
                case 216:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 216.ToString()];
                        systemWarningInfo.IsShowDisposal = false;
                        break;
                    }
                case 217:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 217.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_ExternalModuleConnect"],
                            "2." + langResource["LiquidDiagnosis_Disposal_ExternalModuleLeakage"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 270:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 270.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_RebootDevice"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 271:
                    {
                        systemWarningInfo.TitleText = langResource["LiquidDiagnosis_" + 271.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_RebootDevice"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                // From here on, each case passes resource keys, not display text, to
                // GetWarningParamsText. The returned string replaces any StatusText set by the
                // liquid block, even on liquid-control devices.
                case 300:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 300.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_OverpressurePressure"
                        };
                        // Keys pair with parameters by position: parameter 0 with the set-point
                        // label and parameter 1 with the overpressure label. Parameters past the
                        // key count are dropped.
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_AutoTune"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 301:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 301.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_S1"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckDeviceAndCircuit"],
                            "2." + langResource["LiquidDiagnosis_Disposal_AutoTune"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 302:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 302.ToString()];
                        // Four labels are offered. If the diagnosis carries only two parameters,
                        // only the first two labels appear, because GetWarningParamsText stops at
                        // the shorter list.
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_S1",
                            "GasDiagnosis_S2"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckS1Pressure"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckDeviceAndCircuit"],
                            "3." + langResource["LiquidDiagnosis_Disposal_AutoTune"],
                            "4." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 303:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 303.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_S1",
                            "GasDiagnosis_S2"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckS2Pressure"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckDeviceAndCircuit"],
                            "3." + langResource["LiquidDiagnosis_Disposal_AutoTune"],
                            "4." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 304:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 304.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_S1"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckDeviceAndCircuit"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 305:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 305.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_S1"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckS1Pressure"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckDeviceAndCircuit"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 306:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 306.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure"
                        };
                        // Only set point and real pressure are labeled, and a single disposal step
                        // is given without the refer-to-manual entry.
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_NegativePressureError"]
                        };
                        break;
                    }
                case 307:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 307.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckCPSAndAirCircuit"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 308:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 308.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_PositivePressureError"]
                        };
                        break;
                    }
                case 309:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 309.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_S2"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckS2Pressure"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckDeviceAndCircuit"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 310:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 310.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_S2"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckDeviceAndCircuit"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 311:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 311.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_SetPoint",
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_S1",
                            "GasDiagnosis_S2"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + string.Format(langResource["GasDiagnosis_Disposal_Code311"],"<"+nngDiagnosis.ExceptionParams.Last()+">")
                        };
                        break;
                    }
                case 315:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 315.ToString()];
                        // One label only, so even with several parameters the status shows just
                        // the first value as real pressure.
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckCPSAndAirCircuit"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 316:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 316.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckVentValve"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 320:
                    {
                        // Codes 320 and 321 build no parameter status. StatusText is left as the
                        // liquid block set it, or unassigned on non-liquid devices.
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 320.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_HighPressureInstall"],
                            "2." + langResource["LiquidDiagnosis_Disposal_RebootDevice"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 321:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 321.ToString()];
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["LiquidDiagnosis_Disposal_RebootDevice"],
                            "2." + langResource["GasDiagnosis_Disposal_LowPressureInstall"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 322:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 322.ToString()];
                        // Here the two labels name module ranges rather than pressures, and they
                        // pair with parameters 0 and 1.
                        List<string> paramNameList = new List<string> {
                            "GasDiagnosis_HighPressureModuleRange",
                            "GasDiagnosis_LowPressureModuleRange"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_ReinstallModules"]
                        };
                        break;
                    }
                case 323:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 323.ToString()];
                        // Codes 323 to 329 pair real pressure with a module pressure: low-pressure
                        // module for 323 and 324, high-pressure for 325 and 326, and external for
                        // 327 to 329.
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_LowPressureModulePressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckAirCircuitConnection"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckLowPressureModuleCalibrationData"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 324:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 324.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_LowPressureModulePressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckAirCircuitConnection"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckLowPressureModuleCalibrationData"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 325:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 325.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_HighPressureModulePressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckAirCircuitConnection"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckHighPressureModuleCalibrationData"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 326:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 326.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_HighPressureModulePressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckAirCircuitConnection"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckHighPressureModuleCalibrationData"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 327:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 327.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_ExternalModulePressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckExternalModuleCircuitConnection"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 328:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 328.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_ExternalModulePressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckExternalModuleCircuitConnection"],
                            "2." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 329:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 329.ToString()];
                        List<string> paramNameList = new List<string> {
                            "LiquidDiagnosis_RealPressure",
                            "GasDiagnosis_ExternalModulePressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckExternalModuleCircuitConnection"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckExternalModuleCircuitLeakage"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                case 330:
                    {
                        systemWarningInfo.TitleText = langResource["GasDiagnosis_" + 330.ToString()];
                        // The ATM-module pressure is the only label, so the status shows just the
                        // first parameter.
                        List<string> paramNameList = new List<string> {
                            "GasDiagnosis_ATMModulePressure"
                        };
                        systemWarningInfo.StatusText = GetWarningParamsText(paramNameList, nngDiagnosis.ExceptionParams);
                        systemWarningInfo.DisposalTextList = new List<string> {
                            "1." + langResource["GasDiagnosis_Disposal_CheckATMModuleAirCircuitConnection"],
                            "2." + langResource["GasDiagnosis_Disposal_CheckATMModuleCalibrationData"],
                            "3." + langResource["GasDiagnosis_Disposal_ReferToManual"]
                        };
                        break;
                    }
                // Unlisted codes show neither status nor disposal. This overrides the IsShowStatus
                // value set before the switch. The title is not assigned here.
                default:
                    {
                        systemWarningInfo.IsShowStatus = false;
                        systemWarningInfo.IsShowDisposal = false;
                        break;
                    }
            }

            // Every path that reaches this point has passed through exactly one switch case.
            return systemWarningInfo;
        }
        /// <summary>
        /// Builds "label: value, label: value" text from parallel lists. Entries in nameList are
        /// resource keys that are looked up here, and paramList values are inserted unchanged. The
        /// number of pairs is the length of the shorter list.
        /// </summary>
        private static string GetWarningParamsText(List<string> nameList, List<string> paramList)
        {
            var langResource = Configuration.LanguageHelper.LanguageResource;
            string statusText = string.Empty;
            // Extra entries in either list are ignored. With 3 names and 2 parameters, minCount is
            // 2 and the third name never appears.
            int minCount = System.Math.Min(nameList.Count, paramList.Count);
            // If either list is empty, the result is an empty string, and callers store that as
            // StatusText.
            if (minCount == 0)
            {
                return statusText;
            }

            // The first pair has no leading comma, so its label is concatenated directly with the
            // colon-value join.
            statusText = langResource[nameList[0]] + CombineMultiLanguage(
                new List<string> { langResource["Colon"], paramList[0] });
            // Each later pair adds comma plus label, then colon plus value. With minCount 3 this
            // loop runs for i = 1 and i = 2.
            for (int i = 1; i < minCount; i++)
            {
                statusText = statusText + CombineMultiLanguage(new List<string> { langResource["Comma"], langResource[nameList[i]] })
                    + CombineMultiLanguage(new List<string> { langResource["Colon"], paramList[i] });
            }

            return statusText;
        }
        /// <summary>
        /// Joins the values in order with one separator between neighbours and none at the ends.
        /// The separator is a single space, or nothing in the cultures listed below.
        /// </summary>
        private static string CombineMultiLanguage(List<string> values)
        {
            // A null or empty list returns an empty string, so concatenating the result never adds
            // a null.
            if (values == null || values.Count == 0)
            {
                return string.Empty;
            }

            string result = string.Empty;
            string space = " ";
            // The culture is read on every call, so the separator follows a runtime language
            // switch.
            string lang = Configuration.UserConfig.Instance.CurrentCulture;
            // These are exact, case-sensitive string comparisons. A culture such as "zh-CN" or
            // "ja" does not match and gets a space.
            if (lang== "zh-Hans" || lang== "zh-Hant" || lang== "ja-JP")
            {
                space = string.Empty;
            }

            // For ["A","B","C"] the result is "A B C" in English and "ABC" under zh-Hans. For a
            // single element the value is returned with no separator.
            for (int i = 0; i < values.Count; i++)
            {
                if (i == 0)
                {
                    result = result + values[i];
                }
                else
                {
                    result = result + space + values[i];
                }
            }

            return result;
        }

        /// <summary>
        /// 获取错误码对应的错误信息
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public static string GetSystemErrorMessage(int errorCode, List<string> paramList = null)
        {
            // Looks up a localized template by error code and, when parameters are given, fills
            // its placeholders in list order.
            string result = string.Empty;
            var langResource = Configuration.LanguageHelper.LanguageResource;
            // The key is built from the code, so 105 reads "ErrorMessage_105".
            result = langResource[$"ErrorMessage_{errorCode}"];
            // Formatting is skipped when the template is empty or no parameters are supplied. In
            // that case the template is returned as it is, with any {n} placeholders left in the
            // text.
            if (!string.IsNullOrEmpty(result) && paramList != null && paramList.Count > 0)
            {
                // paramList[0] fills {0}, paramList[1] fills {1}, and so on. string.Format throws
                // FormatException if the template uses an index at or beyond the number of
                // parameters.
                result = string.Format(result, paramList.ToArray());
            }
            return result;
        }
    }
}
