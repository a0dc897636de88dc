/*
 * Decodes the gas pressure controller board's live-data frame into a GasBoardLiveData value and
 * exposes its bit-packed bytes as named flags. TryParse reads the frame field by field at fixed
 * offsets. It builds a GasBoardLiveDataException from the six error bytes, using the module-online
 * flags it has just decoded, and for Normal frames it also fills a temperature block. The
 * calibration and temperature holders are static, so every GasBoardLiveData value shares the same
 * two instances. Each Normal parse therefore overwrites the temperature readings seen through all
 * of them. Any exception while reading makes TryParse return false instead of throwing.
 */
using System;

using IXVOTRA.Common.Enum;
using IXVOTRA.BLL.Controller.Board;
using Xmas12.Core;
using Xmas12.Core.Switch;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
	/// <summary>
	/// Holds six raw pressure readings in kPa; every setter is private, so only Parse can change
	/// them.
	/// </summary>
	public class GasCalibrationLiveData
	{
		private float _IPMHRaw;
		private float _IPMLRaw;
		private float _BPMRaw;
		private float _PSupplyRaw;
		private float _VSupplyRaw;
		private float _EPMRaw;

		public float IPMHRaw_kPa
		{
			get 
			{
				return _IPMHRaw;
			}
			private set 
			{
				_IPMHRaw = value;
			}
		}
		public float IPMLRaw_kPa
		{
			get 
			{
				return _IPMLRaw;
			}
			private set 
			{
				_IPMLRaw = value;
			}
		}
	
		public float BPMRaw_kPa
		{
			get 
			{
				return _BPMRaw;
			}
			private set 
			{
				_BPMRaw = value;
			}
		}
		public float PSupplyRaw_kPa
		{
			get 
			{
				return _PSupplyRaw;
			}
			private set 
			{
				_PSupplyRaw = value;
			}
		}
		public float VSupplyRaw_kPa
		{
			get 
			{
				return _VSupplyRaw;
			}
			private set 
			{
				_VSupplyRaw = value;
			}
		}
		public float EPMRaw_kPa
		{
			get 
			{
				return _EPMRaw;
			}
			private set 
			{
				_EPMRaw = value;
			}
		}

		/// <summary>
		/// Reads six consecutive 4-byte floats, so block must hold at least startIndex + 24 bytes;
		/// e.g. with startIndex 10, EPMRaw_kPa comes from bytes 30 to 33. A null calLiveData makes
		/// the call do nothing, and the block length is not checked here.
		/// </summary>
		public static void Parse( GasCalibrationLiveData calLiveData, byte[] block, int startIndex)
		{
			if(calLiveData != null)
			{
				calLiveData.IPMHRaw_kPa = XBitConverter.ToSingle( block, startIndex, false);
				calLiveData.IPMLRaw_kPa = XBitConverter.ToSingle( block, startIndex + 4, false);
				calLiveData.BPMRaw_kPa = XBitConverter.ToSingle( block, startIndex + 8, false);
				calLiveData.PSupplyRaw_kPa = XBitConverter.ToSingle( block, startIndex + 12, false);
				calLiveData.VSupplyRaw_kPa = XBitConverter.ToSingle( block, startIndex + 16, false);
				calLiveData.EPMRaw_kPa = XBitConverter.ToSingle( block, startIndex + 20, false);
			}
		}
	}

	/// <summary>
	/// All values except CtrlExecutingProgress and CurrentCtrlModuleIndex have private setters, so
	/// they come only from TryParse.
	/// </summary>
	public struct GasBoardLiveData:ILiveData
	{
		/// <summary>
		/// Static, so it is shared by every GasBoardLiveData value; CalibrationData returns this
		/// one instance rather than data belonging to a single frame.
		/// </summary>
		private static GasCalibrationLiveData _CalibrationLiveData = new GasCalibrationLiveData();
		/// <summary>
		/// Shared the same way; each Normal frame parsed by TryParse overwrites it, so an older
		/// GasBoardLiveData value reports the latest temperatures, not those of its own frame.
		/// </summary>
		private static GasTemperatureLiveData _TemperatureLiveData = new GasTemperatureLiveData();

		private GasBoardLiveDataType _liveDataType;
		private ControllerRunningStatus _ctrlStatus;  //空气压力控制器运行状态。
		private byte _ctrlExecutingProgress; //执行进度，0-100，0表示未开始执行，100 表示执行完毕，其他值表示正在执行。
		private byte _currentCtrlModuleIndex; //当前正在控制调节的压力模块序号 (0(Auto),1(IH),2(IL),第8位表示是否外部CPS打开的状态),

		private byte _modulesStatus; //控制器各个板块是否在线的状态（第1位IPMH、第2位IPML、第3位EPM、第4位OPM、第5位PSupply、第6位VSupply、第7位IPM_Int）

		private PressureType _pType;  //当前正在控制调节的压力类型；
		private float _pressure;//当前压力（kpa）。
		private float _target; //当前目标值（kpa）。

		private float _HighPMPressure_kPa;
		private float _LowPMPressure_kPa;
		private float _PSupply_kPa;
		private float _VSupply_kPa;
		private float _ExtPMPressue_kPa;
		private float _BPMPressure_kPa_Abs;

		private float _VIn;
		private float _VOut;
		private float _PumpPWM;

		private byte _DO1;
		private byte _DO2;
		private byte _DI;

		//非直接返回字段。
		private byte _switchStatusByte;
		private float _SwitchActionValue;
		private float _ExtVentValveOpenedRatio;

		private GasBoardLiveDataException _exception;

		public GasBoardLiveDataType LiveDataType
		{
			get 
			{
				return _liveDataType;
			}
			private set 
			{
				_liveDataType = value;
			}
		}

		public ControllerRunningStatus CtrlStatus
		{
			get 
			{
				return _ctrlStatus;
			}
			private set 
			{
				_ctrlStatus = value;
			}
		}

		public byte CtrlExecutingProgress
		{
			get 
			{
				return _ctrlExecutingProgress;
			}
			set 
			{
				_ctrlExecutingProgress = value;
			}
		}
		/// <summary>
		/// TryParse stores this with bit 8 already cleared, so a parsed value lies in 0 to 127.
		/// </summary>
		public byte CurrentCtrlModuleIndex
		{
			get 
			{
				return _currentCtrlModuleIndex;
			}
			set 
			{
				_currentCtrlModuleIndex = value;
			}
		}
		/// <summary>
		/// True for index 0, the automatic module choice.
		/// </summary>
		public bool IsCtrlModuleAuto
		{
			get 
			{
				return _currentCtrlModuleIndex == 0;
			}
		}

		public byte ModulesStatus
		{
			get 
			{
				return _modulesStatus;
			}
			private set 
			{
				_modulesStatus = value;
			}
		}

		public PressureType CtrllingPressureType
		{
			get 
			{
				return _pType;
			}
			private set 
			{
				_pType = value;
			}
		}
		public float Pressure //当前压力（kpa）。
		{
			get 
			{
				return _pressure;
			}
			private set 
			{
				_pressure = value;
			}
		}
		public float Target //当前目标值（kpa）。
		{
			get 
			{
				return _target;
			}
			private set 
			{
				_target = value;
			}
		}

		public float HighPMPressure_kPa { get => _HighPMPressure_kPa; private set => _HighPMPressure_kPa = value; }

		public float LowPMPressure_kPa { get => _LowPMPressure_kPa; private set => _LowPMPressure_kPa = value; }
		public float PSupply_kPa { get => _PSupply_kPa; private set => _PSupply_kPa = value; }
		public float VSupply_kPa { get => _VSupply_kPa; private set => _VSupply_kPa = value; }
		public float ExtPMPressure_kPa { get => _ExtPMPressue_kPa; private set => _ExtPMPressue_kPa = value; }

		public float BPMPressure_kPa_Abs { get => _BPMPressure_kPa_Abs; private set => _BPMPressure_kPa_Abs = value; }

		public float VIn { get => _VIn; private set => _VIn = value; }
		public float VOut { get => _VOut; private set => _VOut = value; }
		public float PumpPWM { get => _PumpPWM; private set => _PumpPWM = value; }

		public byte DO1 { get => _DO1; private set => _DO1 = value; }
		public byte DO2 { get => _DO2; private set => _DO2 = value; }
		public byte DI { get => _DI; private set => _DI = value; }

		public byte SwitchStatusByte
		{
			get 
			{
				return _switchStatusByte;
			}
			private set 
			{
				_switchStatusByte = value;
			}
		}

		public float SwitchActionValue
		{
			get 
			{
				return _SwitchActionValue;
			}
			private set 
			{
				_SwitchActionValue = value;
			}
		}

		public float ExtVentValveOpenedRatio { get => _ExtVentValveOpenedRatio; private set => _ExtVentValveOpenedRatio = value; }

		public GasBoardLiveDataException Exception
		{
			get 
			{
				return _exception;
			}
			private set 
			{
				_exception = value;
			}
		}

		private static GasCalibrationLiveData CalibrationLiveData
		{
			get
			{
				return _CalibrationLiveData;
			}
		}

		public GasCalibrationLiveData CalibrationData { get => _CalibrationLiveData; }

		private static GasTemperatureLiveData TemperatureLiveData
		{
			get
			{
				return _TemperatureLiveData;
			}
		}

		public GasTemperatureLiveData TemperatureData { get => _TemperatureLiveData; }

		/// <summary>
		/// ModulesStatus is decoded one bit per property from the lowest bit: 0x01 IPMH, 0x02 IPML,
		/// 0x04 EPM, 0x08 outer BPM, 0x10 PSupply, 0x20 VSupply, 0x40 inner BPM; e.g. 0x43 makes
		/// IPMH, IPML and inner BPM online.
		/// </summary>
		public bool IPMHOnline
		{
			get 
			{
				return (ModulesStatus & 0x01) == 0x01;
			}
		}
		public bool IPMLOnline
		{
			get 
			{
				return (ModulesStatus & 0x02) == 0x02;
			}
		}
		public bool EPMOnline
		{
			get 
			{
				return (ModulesStatus & 0x04) == 0x04;
			}
		}
		public bool BPMOuterOnline
		{
			get 
			{
				return (ModulesStatus & 0x08) == 0x08;
			}
		}
		public bool PSupplyOnline
		{
			get 
			{
				return (ModulesStatus & 0x10) == 0x10;
			}
		}
		public bool VSupplyOnline
		{
			get 
			{
				return (ModulesStatus & 0x20) == 0x20;
			}
		}
		public bool BPMInnerOnline
		{
			get 
			{
				return (ModulesStatus & 0x40) == 0x40;
			}
		}

		/// <summary>
		/// True when either BPM bit is set.
		/// </summary>
		public bool BPMOnline
		{
			get 
			{
				return BPMOuterOnline || BPMInnerOnline;
			}
		}

		/// <summary>
		/// True only while the status is CtrlModuleChanging and progress is below 100 (0x64), so a
		/// finished change at 100 reads false; the lower bound always holds for a byte.
		/// </summary>
		public bool IsCtrlModuleChanging
		{
			get 
			{
				return CtrlStatus == ControllerRunningStatus.CtrlModuleChanging && 
					CtrlExecutingProgress >= 0x00 && CtrlExecutingProgress < 0x64;
			}
		}

		/// <summary>
		/// Bit 0 of the digital-input byte DI.
		/// </summary>
		public bool IsFrontDoorOpened
		{
            get
            {
				return (DI & 0x01) == 0x01;
			}
        }

		/// <summary>
		/// Bit 0 of SwitchStatusByte, returned as 0 or 1.
		/// </summary>
		public byte SwitchTestSignalLevel
		{
			get 
			{
				return (byte)(SwitchStatusByte & 0x01);
			}
		}

		/// <summary>
		/// Bits 1 and 2 of SwitchStatusByte, cast to SwitchingValueType; e.g. 0x05 shifts to 0x02
		/// and masks to 2.
		/// </summary>
		public SwitchingValueType SwitchingValueType
		{
			get 
			{
				return (SwitchingValueType)((SwitchStatusByte >> 1) & 0x03);
			}
		}
        /// <summary>
        /// DO1 output bits from the lowest: vent valve, V1 to V6, then IV in bit 7.
        /// </summary>
        public bool VVentState => (DO1 & 0x01) == 0x01;
        public bool V1State => (DO1 & 0x02) == 0x02;
        public bool V2State => (DO1 & 0x04) == 0x04;
		public bool V3State => (DO1 & 0x08) == 0x08;
        public bool V4State => (DO1 & 0x10) == 0x10;
        public bool V5State => (DO1 & 0x20) == 0x20;
        public bool V6State => (DO1 & 0x40) == 0x40;
        public bool IVState => (DO1 & 0x80) == 0x80;

		/// <summary>
		/// Builds a new two-element array on each call, IPMH first, then IPML.
		/// </summary>
		public bool[] IPMOnlineStatuses
		{
			get 
			{
				return new[] { IPMHOnline, IPMLOnline };
			}
		}

		/// <summary>
		/// live is set to a default value first, so after a failure the caller gets a value filled
		/// up to the field that failed; only the return value tells whether the frame was complete.
		/// </summary>
		public static bool TryParse(byte[] block, out GasBoardLiveData live)
		{
			bool isOK = true;
			live = new GasBoardLiveData();
			try
			{
				// Fixed layout: six header bytes, then eleven 4-byte floats at offsets 6 to 49,
				// then DO1, DO2, DI and the switch byte at 50 to 53, then two floats at 54 to 61,
				// then six exception bytes at 62 to 67, and for Normal frames eight temperature
				// bytes, 76 bytes in all.
				int index = 0;
				live.LiveDataType = (GasBoardLiveDataType)block[index];
				index += 1;

				live.CtrlStatus = (ControllerRunningStatus)block[index];
				index += 1;

				live.CtrlExecutingProgress = block[index];
				index++;

				byte cti = block[index];
				// Bit 8 is cleared so only the module index is kept; e.g. 0x81 gives 1, and the
				// external-state bit is dropped from this value.
				live.CurrentCtrlModuleIndex = (byte)(cti & 0x7f);
				index += 1;

				live.ModulesStatus = block[index];
				index += 1;

				live.CtrllingPressureType = (PressureType)block[index];
				index += 1;
				live.Target = XBitConverter.ToSingle(block, index, false);
				index += 4;
				// In test mode, Pressure is a ramp that starts at 5.41 kPa and grows by 0.0001 per
				// parse instead of taking the frame's value; the index still advances past the 4
				// bytes.
				if(s_IsTest)
				{
					live.Pressure = s_Pressure_kPa;
					s_Pressure_kPa += 1f/10000;
				}
				else
					live.Pressure = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.HighPMPressure_kPa = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.LowPMPressure_kPa = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.PSupply_kPa = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.VSupply_kPa = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.ExtPMPressure_kPa = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.BPMPressure_kPa_Abs = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.VIn = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.VOut = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.PumpPWM = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.DO1 = block[index];
				index += 1;

				live.DO2 = block[index];
				index += 1;

				live.DI = block[index];
				index += 1;

				live.SwitchStatusByte = block[index];
				index += 1;

				live.SwitchActionValue = XBitConverter.ToSingle(block, index, false);
				index += 4;

				live.ExtVentValveOpenedRatio = XBitConverter.ToSingle(block, index, false);
				index += 4;

				// The bytes are copied into a fresh array, so the exception object keeps no
				// reference into block; in test mode the static test bytes are copied instead.
				byte[] exceptionBytes = new byte[6];
				if (s_IsTest)
					Array.Copy( s_TestExceptionBytes, 0, exceptionBytes, 0, exceptionBytes.Length);
				else
					Array.Copy( block, index, exceptionBytes, 0, exceptionBytes.Length);
				// ModulesStatus must be parsed first, because the online flags passed here come
				// from it.
				live.Exception = new GasBoardLiveDataException( exceptionBytes, live.IPMHOnline, live.IPMLOnline, live.EPMOnline);
				index += 6;
				// Only Normal frames carry the eight temperature bytes; for other types the shared
				// temperature holder keeps its previous values.
				switch(live.LiveDataType)
                {
					case GasBoardLiveDataType.Normal:
						GasTemperatureLiveData.Parse(TemperatureLiveData, block, index);
						index += 8;
						break;
				}
			}
			catch(Exception)
			{
				// Any exception, such as one from a block shorter than the layout or a null block,
				// becomes a false result.
				isOK = false;
			}
			return isOK;
		}

        #region Implement ILiveData

		/// <summary>
		/// The explicit interface members widen the float readings to double and the progress byte
		/// to int.
		/// </summary>
		ControllerRunningStatus ILiveData.ControlStatus => CtrlStatus;
		PressureType ILiveData.ControllingPressureType => CtrllingPressureType;
		int ILiveData.ControlExecutinngProgress => CtrlExecutingProgress;
		double ILiveData.Pressure_kPa => Pressure;
		double ILiveData.Target_kPa => Target;
		double ILiveData.Supply_kPa => PSupply_kPa;
		double ILiveData.VSupply_kPa => VSupply_kPa;
		double ILiveData.BPMPressure_kPa_Abs => BPMPressure_kPa_Abs;
        #endregion


        #region Addon fields

		public float ExternalVentValveOpendRatio  => ExtVentValveOpenedRatio;

        #endregion

		/// <summary>
		/// Test switch read by TryParse; when it is true, Pressure and the exception bytes come
		/// from the two statics below, which are shared across all parses.
		/// </summary>
		static bool s_IsTest = false;
		static byte[] s_TestExceptionBytes = new byte[6];
		private static float s_Pressure_kPa = 5.41f;
    }

	/// <summary>
	/// Holds two readings that Parse fills from the eight bytes after the exception block of a
	/// Normal frame.
	/// </summary>
	public class GasTemperatureLiveData
    {
		private float _PumpRPM;
        public float PumpRPM { get => _PumpRPM; private set => _PumpRPM = value; }

		private float _sensorValveTerminalTemperature;
        public float SensorValveTerminalTemperature { 
			get 
			{ 
				return _sensorValveTerminalTemperature; 
			} 
			private set 
			{ 
				_sensorValveTerminalTemperature = value; 
			} 
		}
		/// <summary>
		/// Reads two 4-byte floats at startIndex and startIndex + 4; a null liveData makes the call
		/// do nothing.
		/// </summary>
		public static void Parse(GasTemperatureLiveData liveData, byte[] block, int startIndex)
        {
			if(liveData != null)
            {
				liveData._PumpRPM = XBitConverter.ToSingle(block, startIndex, false);
				liveData.SensorValveTerminalTemperature = XBitConverter.ToSingle(block, startIndex + 4, false);
            }
        }


    }

	public class GasBoardLiveDataException
	{
		public byte[] _exceptionBytes;
		/// <summary>
		/// Lazily replaces a null array with six zero bytes, so the members below never see null
		/// and read an all-zero state as no exception.
		/// </summary>
		private byte[] ExceptionBytes
		{
			get 
			{
				if (_exceptionBytes == null)
					_exceptionBytes = new byte[6];
				return _exceptionBytes;
			}
		}

		private bool IPMHOnline { get; set; }
		private bool IPMLOnline { get; set; }
		private bool ExtPMOnline { get; set; }

		/// <summary>
		/// ORs all bytes together, so the result is true if any byte is nonzero; e.g.
		/// 00-00-10-00-00-00 gives true.
		/// </summary>
		public bool IsExceptionExist
		{
            get 
			{
				byte v = 0;
				foreach(byte b in ExceptionBytes)
				{
					v |= b;
				}
				return v != 0;
            }
        }

		/// <summary>
		/// Stores the given array itself, not a copy; TryParse passes a freshly allocated array for
		/// each frame.
		/// </summary>
		public GasBoardLiveDataException( byte[] bytes, bool ipmHOnline, bool ipmLOnline, bool extpmOnline)
		{
			_exceptionBytes = bytes;
			IPMHOnline = ipmHOnline;
			IPMLOnline = ipmLOnline;
			ExtPMOnline = extpmOnline;
		}

		/// <summary>
		/// Always true, whatever the stored bytes are.
		/// </summary>
		public bool IsPinPressureEnough => true;

		/// <summary>
		/// Returns the hex bytes joined by hyphens, e.g. 00-00-10-00-00-00.
		/// </summary>
		public override string ToString()
		{
			return BitConverter.ToString( ExceptionBytes);
		}

		public override int GetHashCode()
		{
			return ExceptionBytes.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		/// <summary>
		/// Compares contents, not references. If either side is null, the result is true only when
		/// both are null. Otherwise, arrays of different length are unequal, and arrays of equal
		/// length must match byte for byte.
		/// </summary>
		public static bool operator == (GasBoardLiveDataException ex1, GasBoardLiveDataException ex2)
		{
			if(object.Equals( ex1, null) || object.Equals( ex2, null))
				return object.Equals(ex1, ex2);
			else
			{
				if(ex1.ExceptionBytes.Length == ex2.ExceptionBytes.Length)
				{
					for(int i=0; i<ex1.ExceptionBytes.Length; i++)
					{
						if(ex1.ExceptionBytes[i] != ex2.ExceptionBytes[i])
						{
							return false;
						}
					}
				}
				else
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// The exact negation of ==, written out with the same null, length and byte checks.
		/// </summary>
		public static bool operator != ( GasBoardLiveDataException ex1, GasBoardLiveDataException ex2)
		{
			if( object.Equals( ex1, null) || object.Equals( ex2, null))
				return !object.Equals( ex1, ex2);
			else
			{
				if( ex1.ExceptionBytes.Length == ex2.ExceptionBytes.Length)
				{
					for (int i = 0; i < ex1.ExceptionBytes.Length; i++)
					{
						if(ex1.ExceptionBytes[i] != ex2.ExceptionBytes[i])
						{
							return true;
						}
					}
				}
				else
				{
					return true;
				}
				return false;
			}
		}
	}
}
