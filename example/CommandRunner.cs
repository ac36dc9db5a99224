// The example's command runner: once the transmitter is online it runs the commands named on the command line, in
// order, as the view runs them (AppData.VM.Commands.X.Execute), the answers to their questions taken from the
// command line. Between commands it plays the transmitter's password and lock logic on the stand-in's state flags.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PelneLor.Core;
using PelneLor.Core.ViewModel;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace Example
{
    public class CommandRunner
    {
        readonly ExampleHost host;
        readonly NLinkAnalogStandIn device;
        DateTime lastStateChange = DateTime.Now;
        byte[] lastPswChange, lastUnlock;
        /// <summary>The objects the commands write (opcode, index).</summary>
        static readonly (int op, int ix)[] written = { (0x0004, 0), (0x0500, 0), (0x0500, 1), (0x0500, 2), (0x0500, 3), (0x0500, 6), (0x0500, 7), (0x0500, 8), (0x0700, 0), (0x0700, 1), (0x0700, 3) };

        public CommandRunner(ExampleHost host, NLinkAnalogStandIn device)
        {
            this.host = host;
            this.device = device;
            host.VM.Target.StateChanged += (s, e) => lastStateChange = DateTime.Now;
            lastPswChange = device.Get(0x0500, 6);
            lastUnlock = device.Get(0x0500, 7);
        }

        /// <summary>
        /// Runs each word <c>name[=arg,...]</c>: an arg yes, no, ok or cancel answers the next question, any other
        /// arg is a value of the command (a password, a serial number, a mode).
        /// </summary>
        public bool Run(IEnumerable<string> words)
        {
            foreach (var word in words)
            {
                var parts = word.Split('=', 2);
                var values = new List<string>();
                foreach (var arg in parts.Length > 1 ? parts[1].Split(',') : new string[0])
                    if (Enum.TryParse("Btn" + arg, true, out Buttons button)) host.Popups.Answer(button); else values.Add(arg);
                Console.WriteLine($"> {word}");
                var before = written.Select(k => device.Get(k.op, k.ix)).ToArray();
                Func<bool> done = () => true;
                if (!Start(parts[0].ToLowerInvariant(), values, ref done))
                {
                    Console.WriteLine($"Unknown command {parts[0]} (read, write, lock, unlock, password, search, manval, testerror, update, autoread, autowrite, newdevice).");
                    return false;
                }
                if (!Settle(done))
                {
                    Console.WriteLine("The transmitter did not come back online.");
                    return false;
                }
                host.Popups.ClearAnswers();
                var sent = written.Where((k, i) => device.Get(k.op, k.ix) != before[i]).Select(k => $"{k.op:X4}/{k.ix:X2}").ToList();
                Console.WriteLine($"  written to the device: {(sent.Count > 0 ? string.Join(" ", sent) : "nothing")}");
                PlayDevice();
                var d = host.VM.Device.ReadData;
                Console.WriteLine($"  device {d.SerialNumber}: {host.VM.DeviceStateInternal.LockState}, flags {host.VM.DeviceStateInternal.FlagsAsEnum}, manual value mode {d.ManValMode}");
            }
            return true;
        }

        bool Start(string name, List<string> values, ref Func<bool> done)
        {
            var vm = host.VM;
            var commands = vm.Commands;
            switch (name)
            {
                case "read": Execute(commands.ReadDeviceData); break;
                case "write": Execute(commands.WriteDeviceData); break;
                case "lock":
                case "unlock":
                    host.Popups.Answer(values.ToArray());
                    Execute(commands.LockUnlock);
                    break;
                case "password":
                    var change = new T_PswChng { OldPsw = values[0], NewPsw = values[1] };
                    host.Popups.Answer(change, values.Count > 2 ? values[2] : values[1]);
                    Execute(commands.ChangePassword);
                    break;
                case "search": Execute(commands.SearchSensors); break;
                case "manval":
                    vm.Device.LocalData.ManValMode = (T_ManValMode)Enum.Parse(typeof(T_ManValMode), values[0]);
                    Execute(commands.SetManVal);
                    break;
                case "testerror": Execute(commands.TestError); break;
                case "update": Execute(commands.Update); break;
                case "autoread": vm.AutoRead = true; break;
                case "autowrite": vm.AutoWrite = true; break;
                case "newdevice":
                    // Another transmitter on the adapter: the poll finds another serial number and the scan reads it.
                    device.SetSerialNumber(values[0]);
                    done = () => vm.Device.ReadData.SerialNumber == values[0];
                    break;
                default: return false;
            }
            return true;
        }

        /// <summary>Runs the command as the view does: only when it can execute (else its button is disabled).</summary>
        static void Execute(CommandBase command)
        {
            if (command.CanExecute(null))
                command.Execute(null);
            else
                Console.WriteLine("  disabled (the view greys it out)");
        }

        /// <summary>Waits until the command's work is done: online, polled, initialized and no state change for a second.</summary>
        bool Settle(Func<bool> done) => SpinWait.SpinUntil(() =>
            done() && host.WaitOnline(0) && !device.NoInit && (DateTime.Now - lastStateChange).TotalSeconds > 1, 30000);

        /// <summary>
        /// The transmitter's logic that the stand-in leaves to its creator: a written password change sets or clears
        /// the password, a lock write (0x0500/0x07 zero) locks, an accepted password unlocks.
        /// </summary>
        void PlayDevice()
        {
            var flags = (T_DeviceStateEnum)BitConverter.ToUInt16(device.Get(0x0600, 1), 0);
            var change = device.Get(0x0500, 6);
            if (change != lastPswChange)
            {
                var p = new T_PswChng();
                p.FromByteBuff(change);
                device.Password = p.NewPsw == "" ? null : p.NewPsw;
                flags = device.Password == null ? flags & ~(T_DeviceStateEnum.devicePasswordSet | T_DeviceStateEnum.deviceLocked) : flags | T_DeviceStateEnum.devicePasswordSet;
            }
            var unlock = device.Get(0x0500, 7);
            if (unlock != lastUnlock && device.Password != null)
                flags = unlock.All(b => b == 0) ? flags | T_DeviceStateEnum.deviceLocked : flags & ~T_DeviceStateEnum.deviceLocked;
            (lastPswChange, lastUnlock) = (change, unlock);
            device.Set(0x0600, 1, BitConverter.GetBytes((ushort)flags));
            SpinWait.SpinUntil(() => host.VM.DeviceStateInternal.FlagsAsEnum == flags, 5000);
        }
    }
}
