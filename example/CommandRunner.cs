// The example's command runner: once the transmitter is online it runs the commands named on the command line, in
// order, as the view runs them (AppData.VM.Commands.X.Execute), the answers to their questions taken from the
// command line. Between commands it plays the transmitter's password and lock logic on the stand-in's state flags.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PelneLor.Core;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace Example
{
    public class CommandRunner
    {
        readonly ExampleHost host;
        readonly NLinkAnalogStandIn device;
        DateTime lastStateChange = DateTime.Now;
        byte[] lastPswChange, lastUnlock;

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
                case "read": commands.ReadDeviceData.Execute(null); break;
                case "write": commands.WriteDeviceData.Execute(null); break;
                case "lock":
                case "unlock":
                    host.Popups.Answer(values.ToArray());
                    commands.LockUnlock.Execute(null);
                    break;
                case "password":
                    var change = new T_PswChng { OldPsw = values[0], NewPsw = values[1] };
                    host.Popups.Answer(change, values.Count > 2 ? values[2] : values[1]);
                    commands.ChangePassword.Execute(null);
                    break;
                case "search": commands.SearchSensors.Execute(null); break;
                case "manval":
                    vm.Device.LocalData.ManValMode = (T_ManValMode)Enum.Parse(typeof(T_ManValMode), values[0]);
                    commands.SetManVal.Execute(null);
                    break;
                case "testerror": commands.TestError.Execute(null); break;
                case "update": commands.Update.Execute(null); break;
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
