/*
 * Carries the pressure type and vessel volume sent to a gas control board, and turns them into the
 * payload of its settings command. Instances come from a ControlOption, with the volume resolved
 * by VesselVolumeConverter, or from the internal default and copy constructors.
 */
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.Common.Enum;
using System.Collections.Generic;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    public class GasControlSettingParameters
    {
        /// <summary>
        /// GaugeInKPa is stored as Gauge, so reading the property never returns GaugeInKPa and the
        /// telegram's type byte never carries it.
        /// </summary>
        public PressureType PressureType { get { return _PressureType; } set { _PressureType = (value == PressureType.GaugeInKPa) ? PressureType.Gauge : value; } }
        public float Volume_mL { get { return _Volume_mL; } set { _Volume_mL = value; } }

        internal GasControlSettingParameters() : this(PressureType.Gauge, 0)
        {
        }

        private PressureType _PressureType = PressureType.Gauge;
        private float _Volume_mL = 0;
        public bool ExternalVentConnected { get; set; } = false;
        private GasControlSettingParameters(PressureType pType, float volume_ml)
        {
            PressureType = pType;
            Volume_mL = volume_ml;
        }

        /// <summary>
        /// Copies only the pressure type and volume, so ExternalVentConnected on the new instance
        /// starts false.
        /// </summary>
        internal GasControlSettingParameters(GasControlSettingParameters ctrlSettingParams) : this(ctrlSettingParams.PressureType, ctrlSettingParams.Volume_mL)
        {

        }

        public GasControlSettingParameters(ControlOption ctrlOption)
        {
            PressureType = ctrlOption.PressureType;
            // The volume is resolved from the option's volume type and fixed mL value, then
            // narrowed to float.
            Volume_mL = (float)VesselVolumeConverter.GetVolumeValue(ctrlOption.VolumeType, ctrlOption.VolumeML_Fixed);
        }

        public byte[] Telegram
        {
            get
            {
                byte[] temp = null;

                var list = new List<byte>();

                // The result is five bytes: the pressure type as one byte at index 0 and the
                // volume as a four-byte float at 1-4. ExternalVentConnected is not included.
                list.Add((byte)PressureType);

                temp = Xmas12.DotNetEx.XBitConverter.GetBytes(Volume_mL, false);
                list.AddRange(temp);

                return list.ToArray();
            }
        }
    }
}
