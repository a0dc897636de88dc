// The stand-in board: its state, the pressure model and the Cppi commands that 004
// (LiquidControlCommands) and 008 (GasControlCommands) send. Floats travel big-endian
// (XBitConverter with isLittleEndian false), as those classes encode them.
using System.Globalization;
using System.Text;
using Xmas12.DotNetEx;
using Xmas12.Protocols.Cppi;

namespace ControlBoardSim
{
    internal class CmdError : Exception
    {
        public CmdError(ushort code) { Code = code; }
        public ushort Code { get; }
    }

    internal class Board
    {
        public const byte Address = 1;
        public const ushort ErrUnknownCommand = 1, ErrBadParameter = 2, ErrNoData = 107;
        private const byte Measure = 0, Control = 1, Vent = 2, SwitchTest = 4, Exhaust = 7, ManualControl = 8, Checking = 9; // ControllerRunningStatus.ProcessTest
        private const byte SupplyCal = 5, ValveCal = 6; // self calibration of the supply module / control valves
        private const byte AccumulatorCheck = 105; // ControllerProcessTestType.AccumulatorChargingPressure_105
        private const double Atm = 101.325, PositiveSupply = 7500, VacuumSupply = -90;
        private const double PumpMax = 10000, PistonStroke = 60; // kPa the pump builds against a stopped piston; piston travel
        private const double AccumulatorCharge = 3800; // kPa of the accumulator's gas: the pump line holds there while the accumulator fills

        private readonly object _Lock = new object();
        private readonly bool _Gas;
        private readonly double _FastRate, _SwitchAt, _SwitchHyst;
        private readonly Dictionary<byte, PressureModuleSim> _Modules = new();
        private readonly byte _ModulesStatus;
        private readonly Dictionary<string, byte[]> _Written = new(); // blocks a getter reads back
        private string _SN = "CB24120001";
        private double _P, _StartP;                 // pressure at the board, kPa gauge
        private double _PumpP;                      // liquid pump source pressure, kPa: the pump output builds it
        private double _PistonPos = 50;             // liquid booster piston position
        private byte _Status = Measure, _Progress = 100, _PType, _ModuleIndex, _ProcessItem;
        private bool _Auto = true;
        private float _Target, _SlewRate, _VentRate, _ExtVent, _VIn, _VOut, _Pwm, _FanPwm;
        private byte _Valves, _Outputs, _LiquidValveByte;
        private float[] _LiquidValves = new float[6];
        private float _SwLower, _SwUpper, _SwRate;
        private byte _SwMode;
        private bool _SwDown;  // a switch test sweeps on for a tenth of its span past each switch action, then turns
        private double _SwTurn; // gauge kPa where the sweep turns
        private byte _SwitchLevel, _SwitchType;
        private float _SwitchValue;

        public Board(bool gas, double switchAt_kPa, double switchHyst_kPa)
        {
            _Gas = gas;
            _SwitchAt = switchAt_kPa;
            _SwitchHyst = switchHyst_kPa;
            _FastRate = gas ? 200 : 1000;
            Func<double> board = () => _P, atm = () => Atm;
            if (gas)
            {
                _Modules[129] = new PressureModuleSim("PM1290001", -100, 7000, false, 3, board);
                _Modules[130] = new PressureModuleSim("PM1300001", -100, 700, false, 4, board);
                _Modules[134] = new PressureModuleSim("PM1340001", 70, 120, true, 3, atm);
                _Modules[135] = new PressureModuleSim("PM1350001", 0, 8000, false, 2, () => PositiveSupply);
                _Modules[136] = new PressureModuleSim("PM1360001", -100, 0, false, 3, () => VacuumSupply);
                _ModulesStatus = 0x01 | 0x02 | 0x10 | 0x20 | 0x40; // IPMH, IPML, supplies, inner barometer
            }
            else
            {
                _Modules[129] = new PressureModuleSim("PM1290001", -100, 100000, false, 2, board);
                _Modules[130] = new PressureModuleSim("PM1300001", -100, 10000, false, 3, board);
                _Modules[133] = new PressureModuleSim("PM1330001", 70, 120, true, 3, atm);
                _ModulesStatus = 0x01 | 0x02 | 0x10; // IPMH, IPML, high barometer
            }
        }

        /// <summary>The front door input, open while Program finds its door file.</summary>
        public bool DoorOpen { get; set; }

        private PressureModuleSim CtrlModule => _Modules.TryGetValue((byte)(129 + _ModuleIndex), out var m) ? m : _Modules[129];
        private PressureModuleSim Baro => _Modules[_Gas ? (byte)134 : (byte)133];

        /// <summary>kPa gauge in the controlling pressure type.</summary>
        private float InType(double gauge) => (float)(_PType == 1 ? gauge + Atm : gauge);

        public void Step(double dt)
        {
            lock (_Lock)
            {
                switch (_Status)
                {
                    case Control:
                        // on the controlling module's reading, which its calibration and zero set apart from the port pressure
                        MoveTo(_P + (_PType == 1 ? _Target - Atm : _Target) - CtrlModule.Read(), _SlewRate, dt);
                        break;
                    case Vent:
                    case Exhaust:
                        MoveTo(0, _VentRate, dt);
                        break;
                    case SwitchTest:
                        if (_SwDown ? _P <= _SwTurn : _P >= _SwTurn)
                        {
                            _SwDown = !_SwDown;
                            _SwTurn = _SwDown ? double.NegativeInfinity : double.PositiveInfinity;
                        }
                        MoveTo((_SwDown ? _SwLower : _SwUpper) - (_PType == 1 ? Atm : 0), _SwRate, dt);
                        break;
                    case ValveCal:
                    case SupplyCal:
                    case Checking:
                        // runs 2 s (the accumulator check until the pump line holds at the accumulator's charge), then waits at 100 to be stopped
                        _Progress = (byte)Math.Min(AccumulatorCharging && Math.Abs(_PumpP - AccumulatorCharge) > 1 ? 99 : 100, _Progress + 50 * dt);
                        break;
                    case ManualControl:
                        _P = Math.Max(VacuumSupply, Math.Min(PositiveSupply, _P + (_VIn - _VOut) * _FastRate * dt));
                        break;
                }
                if (!_Gas)
                {
                    // The pump's flow moves the piston (VinH forward, VinL back) until it stops; the pressure falls as it moves and builds only after.
                    double pos = Math.Max(0, Math.Min(PistonStroke, _PistonPos + (_LiquidValves[2] > _LiquidValves[0] ? 20 : -20) * _LiquidValves[4] * _LiquidValves[5] * dt));
                    bool moving = pos != _PistonPos, build = _LiquidValves[4] > 0 && !moving;
                    _PistonPos = pos;
                    // The accumulator check runs the pump into the accumulator.
                    _PumpP = moving ? 0 : _PumpP + Math.Max(-2000 * dt, Math.Min(2000 * dt, (AccumulatorCharging ? AccumulatorCharge : build ? PumpMax : 0) - _PumpP));
                }
                UpdateSwitch();
            }
        }

        private bool AccumulatorCharging => !_Gas && _Status == Checking && _ProcessItem == AccumulatorCheck;

        private void MoveTo(double target, double rate, double dt)
        {
            double step = (rate > 0 ? rate : _FastRate) * dt;
            target = Math.Max(-Atm, target);
            double before = _P;
            _P = Math.Abs(target - _P) <= step ? target : _P + Math.Sign(target - _P) * step;
            double whole = Math.Abs(target - _StartP);
            _Progress = (byte)(whole < 1e-6 ? 100 : Math.Round(100 * Math.Min(1, 1 - Math.Abs(target - _P) / whole)));
            if (_Gas && _Status != ManualControl)
            {
                _VIn = _P > before ? 0.5f : 0;
                _VOut = _P < before ? 0.5f : 0;
            }
        }

        /// <summary>The switch input closes at the switch point on rising pressure and opens again below it by the hysteresis.</summary>
        private void UpdateSwitch()
        {
            byte level = _SwitchLevel;
            if (_SwitchLevel == 0 && _P >= _SwitchAt) level = 1;
            else if (_SwitchLevel == 1 && _P <= _SwitchAt - _SwitchHyst) level = 0;
            if (level == _SwitchLevel) return;
            _SwitchLevel = level;
            _SwTurn = _P + (level == 1 ? 1 : -1) * (_SwUpper - _SwLower) / 10;
            _SwitchType = (byte)(level == 1 ? 1 : 2); // SwitchingValueType Rising / Falling
            _SwitchValue = InType(level == 1 ? _SwitchAt : _SwitchAt - _SwitchHyst);
        }

        private void SetStatus(byte status)
        {
            _Status = status;
            _StartP = _P;
            _Progress = status == Measure ? (byte)100 : (byte)0;
            if (status == Measure && _Gas) _VIn = _VOut = 0;
        }

        public iCppiTelegram Handle(iCppiTelegram t)
        {
            if (t.Address != Address || t.Status != iCppiTelegram.StatusOk) return null;
            lock (_Lock)
            {
                try
                {
                    var block = Common(t.Command, t.Block) ?? (_Gas ? GasCommand(t.Command, t.Block) : LiquidCommand(t.Command, t.Block));
                    if (block == null) throw new CmdError(ErrUnknownCommand);
                    return t.CreateAnswer(iCppiTelegram.StatusOk, block);
                }
                catch (Exception ex)
                {
                    ushort code = ex is CmdError ce ? ce.Code : ErrBadParameter;
                    Console.WriteLine($"cmd {t.Command}: error {code}");
                    return t.CreateAnswer(iCppiTelegram.StatusCError, new[] { (byte)(code >> 8), (byte)code });
                }
            }
        }

        private byte[] Common(ushort cmd, byte[] b)
        {
            switch (cmd)
            {
                case 1: return A(Firmware);
                case 2: return A(_Gas ? "GCB 2.1" : "LCB 2.1");
                case 3: return A(_SN);
                case 4: _SN = Encoding.ASCII.GetString(b).Trim('\0', ' '); return Ok;
                case 6: return A($"{Firmware} CRC=89DCED1F Dec 13 2024 09:53:31\r\n");
                case 240: return A("BL 1.0.2");
            }
            if (cmd == (_Gas ? 100 : 0x0015))
            {
                if (b.Length < 1 || !_Modules.TryGetValue(b[0], out var m)) throw new CmdError(ErrNoData); // no module answers
                var answer = m.Execute(Encoding.ASCII.GetString(b, 1, b.Length - 1));
                return A(answer);
            }
            return null;
        }

        private string Firmware => _Gas ? "MPC-MP 1.2.0.5" : "MPC-HPL 1.2.0.5";

        private byte[] LiquidCommand(ushort cmd, byte[] b)
        {
            switch (cmd)
            {
                case 430: _ExtVent = F(b, 0); return Ok;
                case 500:
                    if (b[0] != Measure && b[0] != Control && b[0] != Vent && b[0] != Exhaust) throw new CmdError(ErrBadParameter);
                    SetStatus(b[0]);
                    if (_Status == Vent || _Status == Exhaust) _LiquidValveByte |= 1; // venting and exhaust open the isolation valve
                    return Ok;
                case 501: return new[] { _Status };
                case 502: _Target = F(b, 0); _StartP = _P; return Ok;
                case 503: return B(_Target);
                case 510:
                    if (!_Modules.TryGetValue((byte)(129 + b[0]), out var rm) || b[0] > 2) throw new CmdError(ErrNoData);
                    return Cat(B((float)rm.Lrv, (float)rm.Urv), new byte[] { 0, (byte)(rm.Absolute ? 1 : 0) });
                case 516: SelectModule(false, b[0]); return Ok;
                case 517: return LiquidLive(b[0]);
                case 518:
                    _PType = (byte)(b[0] == 1 ? 1 : 0);
                    _SlewRate = F(b, 1);
                    return Ok;
                case 519: return Cat(B(0f, (float)_Modules[129].Urv), new byte[] { 0 });
                case 520: Keep($"selfcal{b[0]}", b); SetStatus(b[1] != 0 ? Measure : b[0] == 0 ? ValveCal : SupplyCal); return Ok;
                case 521: foreach (var k in _Written.Keys.Where(k => k.StartsWith($"caldate{b[0]}/")).ToList()) _Written.Remove(k); return Ok;
                case 522: Keep($"caldate{b[0]}/{b[1]}", b.Skip(2).Take(4).ToArray()); return Ok;
                case 523: return Read($"caldate{b[0]}/{b[1]}");
                case 524: return Ok; // the stand-in raises no exceptions to clear
                case 525: if (b.Length < 21) throw new CmdError(ErrBadParameter); Keep($"bmp{b[20]}", b.Take(20).ToArray()); return Ok;
                case 526: _Written.Remove($"bmp{b[0]}"); return Ok;
                case 527: return Read($"bmp{b[0]}");
                case 528: _Written.Remove("bmpoffset"); return Ok;
                case 529: if (b.Length < 8) throw new CmdError(ErrBadParameter); Keep("bmpoffset", b); return Ok;
                case 530: return Read("bmpoffset");
                case 531: foreach (var k in _Written.Keys.Where(k => k.StartsWith("bmp")).ToList()) _Written.Remove(k); return Ok;
                case 535:
                    _LiquidValveByte = b[0];
                    for (int i = 0; i < 6; i++) _LiquidValves[i] = F(b, 1 + 4 * i);
                    return Ok;
                case 536: Keep("process", b); _ProcessItem = b[0]; SetStatus(Checking); return Ok;
                case 1010: Keep($"process{b[0]}", b); return Ok;
                case 1020: return A($"ERRcode=100:test={(b[0] == AccumulatorCheck ? _PumpP : CtrlModule.Read()).ToString("F0", CultureInfo.InvariantCulture)}kPa,"); // the accumulator check reads the pump line
                case 539: Keep("zeroabs", b); return Ok;
                case 541: Keep("zeroreturn", b); return Ok;
                case 566: return SwitchTestParams(b);
                case 567: Keep("switchref", b); return Ok;
                case 601: Keep("power", b); return Ok;
                case 621: _FanPwm = F(b, 0); return Ok;
                case 622: return XBitConverter.GetBytes((int)Math.Round(Math.Min(1, _FanPwm <= 1 ? _FanPwm : _FanPwm / 100) * 3000), false);
            }
            return null;
        }

        private byte[] GasCommand(ushort cmd, byte[] b)
        {
            switch (cmd)
            {
                case 300: Keep("power", b); return Ok;
                case 0x1FF: if (b.Length < 8) throw new CmdError(ErrBadParameter); Keep("product", b); return Ok;
                case 0x200: return _Written.TryGetValue("product", out var pc) ? pc : B(5f, (float)(PositiveSupply + Atm));
                case 0x1F4: return GasLive(b[0]);
                case 0x21B: Keep("zeroabs", b); return Ok;
                case 0x21C: return B(_Written.TryGetValue("zeroabs", out var z) && z[0] == 1 ? (float)CtrlModule.ZeroOffset : 0f);
                case 0x258: SetStatus(Measure); return Ok;
                case 0x259: _VentRate = F(b, 4); SetStatus(Vent); return Ok;
                case 0x25A: _Target = F(b, 0); _SlewRate = F(b, 4); SetStatus(Control); return Ok;
                case 0x25B:
                    if (b.Length == 1) { _Outputs = b[0]; return Ok; }
                    _VIn = F(b, 0);
                    _VOut = F(b, 4);
                    _Pwm = F(b, 8);
                    _Valves = b[12];
                    SetStatus(ManualControl);
                    return Ok;
                case 0x25C: _ExtVent = F(b, 1); return Ok;
                case 0x25D: _FanPwm = F(b, 1); return Ok;
                case 0x25F: SetStatus(Exhaust); return Ok;
                case 0x262: SelectModule((b[0] & 0x80) != 0, (byte)(b[0] & 0x7F)); return Ok;
                case 0x26A: _PType = (byte)(b[0] == 1 ? 1 : 0); return Ok;
                case 0x26B: return Cat(B(0f, (float)_Modules[129].Urv), new byte[] { 0 });
                case 0x26C: Keep($"tune{b[0]}", B(1f, 0f, (float)CtrlModule.Lrv, (float)CtrlModule.Urv)); return Ok;
                case 0x26E: Keep($"tunetime{b[0]}", b.Skip(1).ToArray()); return Ok;
                case 0x26F: return Read($"tunetime{b[0]}");
                case 0x270: foreach (var k in _Written.Keys.Where(k => k.StartsWith("tune")).ToList()) _Written.Remove(k); return new byte[] { 1 };
                case 0x271: return Read($"tune{b[0]}");
                case 0x276: return Ok;
                case 0x29D: return Cat(XBitConverter.GetBytes((ushort)1, false), XBitConverter.GetBytes((ushort)0, false));
                case 0x29E: return SwitchTestParams(b);
                case 0x29F: Keep("switchsource", b); return Ok;
            }
            return null;
        }

        /// <summary>state 1 starts the sweep toward the upper (mode 1) or lower (mode 2) limit at the given rate, turning a tenth of the span past each switch action; anything else stops it.</summary>
        private byte[] SwitchTestParams(byte[] b)
        {
            _SwMode = b[1];
            _SwLower = F(b, 2);
            _SwUpper = F(b, 6);
            _SwRate = F(b, 10);
            _SwDown = _SwMode == 2;
            _SwTurn = _SwDown ? double.NegativeInfinity : double.PositiveInfinity;
            SetStatus(b[0] == 1 ? SwitchTest : Measure);
            return Ok;
        }

        private void SelectModule(bool auto, byte index)
        {
            if (index > 2 || !_Modules.ContainsKey((byte)(129 + index))) throw new CmdError(ErrNoData);
            _Auto = auto;
            _ModuleIndex = index;
        }

        private byte SwitchByte => (byte)(_SwitchLevel | (_SwitchType << 1));

        // 62-byte header, then the sub-block the requested type names (LiquidBoardLiveData.TryParse),
        // padded to the longest sub-block so that any type parses.
        private byte[] LiquidLive(byte type)
        {
            var ipmh = _Modules[129];
            var ipml = _Modules[130];
            float p = InType(CtrlModule.Read());
            var l = new List<byte> { type, _Status, _Progress, (byte)(_ModuleIndex | (_Auto ? 0x80 : 0)), _ModulesStatus };
            l.AddRange(B(p));
            l.Add(_PType);
            l.AddRange(B(p, _Target, (float)_PumpP, (float)(_LiquidValves[2] > 0 ? _PumpP : 600), (float)_PistonPos, (float)ipmh.Read(), 0f, 0f, (float)Baro.Read()));
            l.Add(2); // atmosphere from the internal high-precision barometer
            l.Add(SwitchByte);
            l.AddRange(B(_SwitchValue, _ExtVent));
            // exception bytes: bit 0 the front door, bit 11 214 PML over pressure (LiquidDiagnosis: bit k is the k-th code in order)
            l.AddRange(new byte[] { (byte)(DoorOpen ? 1 : 0), (byte)(ipml.Read() > ipml.Urv ? 0x08 : 0), 0, 0, 0, 0 });
            switch (type)
            {
                case 1: l.AddRange(B((float)(ipmh.Read() - ipmh.ZeroOffset), (float)(ipml.Read() - ipml.ZeroOffset), 600f, 600f)); break;
                case 2: l.AddRange(B(24.1f, 24f, 12f, 7f, 5f, 7f, 5f, 5f)); break;
                case 3: l.AddRange(B(32.5f, 30.1f, 35.2f, 40.3f, 38f)); break;
                case 4: l.AddRange(B(0.8f, 0.1f, 0.05f, 0.05f, 0.05f, 0.05f, 0.01f, 0.01f)); break;
                case 5:
                    l.AddRange(B(InType(ipml.Read()), InType(ipmh.Read())));
                    l.Add(_LiquidValveByte);
                    l.AddRange(B(_LiquidValves));
                    l.AddRange(B(_LiquidValves[4] * 3000, _LiquidValves[5] * 100));
                    break;
            }
            while (l.Count < 62 + 41) l.Add(0);
            return l.ToArray();
        }

        // 68-byte header and the 8-byte temperature block (GasBoardLiveData.TryParse).
        private byte[] GasLive(byte type)
        {
            var l = new List<byte> { type, _Status, _Progress, (byte)(_ModuleIndex | (_Auto ? 0x80 : 0)), _ModulesStatus, _PType };
            l.AddRange(B(_Target, InType(CtrlModule.Read()), InType(_Modules[129].Read()), InType(_Modules[130].Read()),
                (float)_Modules[135].Read(), (float)_Modules[136].Read(), 0f, (float)Baro.Read(), _VIn, _VOut, _Pwm));
            l.AddRange(new byte[] { _Valves, _Outputs, (byte)(DoorOpen ? 1 : 0), SwitchByte }); // DI bit 0: the front door
            l.AddRange(B(_SwitchValue, _ExtVent));
            l.AddRange(new byte[6]);
            l.AddRange(B(_Pwm * 3000, 31.5f));
            return l.ToArray();
        }

        private static readonly byte[] Ok = new byte[0];

        private void Keep(string key, byte[] b) => _Written[key] = b.ToArray();

        private byte[] Read(string key) => _Written.TryGetValue(key, out var v) ? v : throw new CmdError(ErrNoData);

        private static byte[] A(string s) => Encoding.ASCII.GetBytes(s ?? string.Empty);

        private static float F(byte[] b, int i) => XBitConverter.ToSingle(b, i, false);

        private static byte[] B(params float[] v) => v.SelectMany(x => XBitConverter.GetBytes(x, false)).ToArray();

        private static byte[] Cat(byte[] a, byte[] b) => a.Concat(b).ToArray();
    }
}
