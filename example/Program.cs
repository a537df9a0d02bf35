using System;
using System.Collections;

namespace Top16II
{
    // Example: scans for both kinds of board and runs each board's jobs.
    class Program
    {
        static void Main()
        {
            ArrayList relays = BratadorUSB4.getSerialNumbers();
            ArrayList ioBoards = top16ioII.getSerialNumbers();
            Console.WriteLine("Relay boards: " + String.Join(", ", relays.ToArray()));
            Console.WriteLine("I/O boards: " + String.Join(", ", ioBoards.ToArray()));

            if (ioBoards.Count > 0)
            {
                IntPtr handle = top16ioII.OpenTOP16DIOBoard((string)ioBoards[0]);
                // outputs 1 and 3 on; the bench wires each output back to its input
                top16ioII.SetOutputs(handle, 0x05, 1);
                for (int input = 1; input <= 4; input++)
                    Console.WriteLine("Input " + input + ": " + top16ioII.getInput(handle, input));
                top16ioII.SetPWM(handle, 128, 2);
                Console.WriteLine("Analog input 2: " + top16ioII.readAnalogInput(handle, 2) + " V");
                Console.WriteLine("Input 1 count: " + top16ioII.readInputCount(handle, 1));
                top16ioII.CloseTop16DIOBoard(handle);
            }

            if (relays.Count < 2)
                return;
            string relay = (string)relays[0], other = (string)relays[1];

            // switch relays 1 and 3 on, then 3 off again
            BratadorUSB4.setBits(relay, 0x05, true);
            Console.WriteLine("Relays on " + relay + ": " + BratadorUSB4.getBits(relay));
            BratadorUSB4.setBits(relay, 0x04, false);
            Console.WriteLine("Relays on " + relay + ": " + BratadorUSB4.getBits(relay));

            // the other board is listed under its new serial number from now on
            Console.WriteLine("changeSerialNumber returned " + BratadorUSB4.changeSerialNumber(other, other + "N"));
            Console.WriteLine("Relay boards: " + String.Join(", ", BratadorUSB4.getSerialNumbers().ToArray()));
        }
    }
}
