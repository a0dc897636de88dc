/*
 * Turns a front-door execution stage into localized title and message text, through properties
 * that raise change notification for the bound window.
 */
using Configuration;
using IXVOTRA.Common.Enum;

namespace Framework
{
    /// <summary>
    /// Tells the user, stage by stage, what the controller does while the front door is open.
    /// </summary>
    public class OpenFrontDoorDetectionViewModel : WindowViewModelMainBase
    {
        private string _Title = string.Empty;
        private string _Message = string.Empty;

        public string Title { get => _Title; set => SetProperty(ref _Title, value); }
        public string Message { get => _Message; set => SetProperty(ref _Message, value); }

        public void SetFrontDoorState(FrontDoorExecuteStage stage)
        {
            LanguageResource res = LanguageHelper.LanguageResource;
            Title = res["FrontDoorOpened"];
            // Every stage sets the same title; a stage not listed here gets an empty message.
            Message = stage switch
            {
                FrontDoorExecuteStage.VentFinish => res["FrontDoorVentFinished"],
                FrontDoorExecuteStage.VacReady => res["FrontDoorVacuumReady"],
                FrontDoorExecuteStage.VacFinish => res["FrontDoorVacuumFinished"],
                FrontDoorExecuteStage.VentDisconnect => res["FrontDoorVentDisconnected"],
                FrontDoorExecuteStage.VacDisconnect => res["FrontDoorVacuumDisconnected"],
                _ => string.Empty,
            };
        }
    }
}
