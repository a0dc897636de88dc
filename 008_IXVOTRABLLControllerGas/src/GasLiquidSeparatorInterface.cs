/*
 * Exposes the board's external vent valve as an on/off digital output named "CPS". It reads the
 * valve state from the latest live data and writes it through the board's control commands.
 * SetRunningMode turns the controller's gas-liquid separator option on or off to match the chosen
 * mode, then resends the valve setting.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Gas
{
	public class GasLiquidSeparatorInterface:DOInterface
	{
		public GasController Controller { get; private set; }

		/// <summary>
		/// Starts in a manual running mode with the switch closed.
		/// </summary>
		public GasLiquidSeparatorInterface( GasController controller) : base(-1, "CPS", new ManualRunningMode(Xmas12.Core.Switch.SwitchStatus.Close))
		{
			Controller = controller;
		}

		/// <summary>
		/// Reports on when the live vent valve ratio is nonzero; without a controller it reports
		/// off.
		/// </summary>
		public override bool GetStatus()
		{
			bool isTrue = true;
			if(Controller != null)
			{
				isTrue = Controller.Board.BoardLiveData.ExternalVentValveOpendRatio == 0f;
			}
			return !isTrue;
		}

		/// <summary>
		/// Sends ratio 1 for on and 0 for off, flagged automatic only while the separator mode is
		/// active; without a controller, nothing is sent and the call returns false.
		/// </summary>
		public override bool SetStatus( bool isOn)
		{
			if(Controller != null)
			{
				bool isAuto = false;
				if(RunningMode != null && RunningMode.Mode == ExtendInterfaceRunningMode.GasLiquidSeparator)
					isAuto = true;
				float temp = isOn ? 1f : 0f;
				return Controller.Board.ControlCommands.SetExternalVentValveOpenedRatio( isAuto, temp);
			}
			return false;
		}

		/// <summary>
		/// Accepts only separator and Manual modes. A GasLiquidSeparatorRunningMode enables the
		/// option and sends ratio 0 with the automatic flag cleared; any other accepted mode
		/// disables the option and resends the current valve state with the flag set.
		/// </summary>
		public override bool SetRunningMode(BaseRunningMode runningMode)
		{
			if(runningMode.Mode == ExtendInterfaceRunningMode.GasLiquidSeparator || runningMode.Mode == ExtendInterfaceRunningMode.Manual)
			{
				bool isOK = base.SetRunningMode( runningMode);
				if(isOK && Controller != null)
				{
					GasLiquidSeparatorRunningMode rm = runningMode as GasLiquidSeparatorRunningMode;
					if(rm != null)
					{
						Controller.ControlOption.GasLiquidSeparatorOption.Enable = true;
					}
					else
					{
						Controller.ControlOption.GasLiquidSeparatorOption.Enable = false;
					}
					bool isAuto = !Controller.ControlOption.GasLiquidSeparatorOption.Enable;
					float temp = 0f;
					if(isAuto)
					{
						temp = GetStatus() ? 1f : 0f;
					}
					return Controller.Board.ControlCommands.SetExternalVentValveOpenedRatio( isAuto, temp);
				}
				return isOK;
			}
			return false;
		}

		public override void Execute( BaseController controller)
		{
			return;//GasLiquidSeparator 的外排口打开或关闭，由用户外部指定。
		}
	}
}
