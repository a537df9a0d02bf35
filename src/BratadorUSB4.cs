using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;

namespace Top16II
{
	/// <summary>
	/// Static driver for the four-relay board. All state is static, so calls that touch the EEPROM
	/// copy must not overlap.
	/// </summary>
	public class BratadorUSB4

	{
      

		/// <summary>
		/// Filled by listBRATADORRelays; cleared and rebuilt on every scan, so callers holding the
		/// returned list see it change.
		/// </summary>
		private static ArrayList serialNumbers = new ArrayList();

        private static ArrayList relayNameMap = new ArrayList();

        

        //make global object for the boards eeprom

        private static ft_program_data eEpromData;

        /// <summary>
        /// Console logging used by the device scan and by setBits error paths.
        /// </summary>
        private static void write(String s)
        {
            System.Console.Out.WriteLine(s);
        }
        //gets serial numbers
        public static ArrayList getSerialNumbers()
        {
            // Rescans the bus each call, so the same list object is returned with fresh contents.
            listBRATADORRelays();
            return serialNumbers;
        }

        /// <summary>
        /// Opens the board by serial number, writes one byte, closes. Returns 1 if the open fails
        /// and 0 otherwise; the write result itself is not checked.
        /// </summary>
        private static unsafe int writeNibble(String deviceSerialNumber, byte b)
        {
            IntPtr ftHandle;
            uint BytesWritten;
            StringBuilder bufStringBuilder = new StringBuilder(deviceSerialNumber);

            byte[] buf = new byte[1];
            buf[0] = b;

            // Open a listed FTDI Device
            uint ftStatus = FTDI_MM232.FT_OpenEx(bufStringBuilder, FTDI_MM232.FT_OPEN_BY_SERIAL_NUMBER, &ftHandle);

            if (ftStatus != FTDI_MM232.FT_OK)
            {
                // Nothing was opened, so there is no handle to close here.
                return 1;
            }
            
            // Pins the managed buffer so the native write gets a stable address.
            fixed (byte* b1 = buf)
            {
                FTDI_MM232.FT_Write(ftHandle, b1, 1, &BytesWritten);
            }

            ftStatus = FTDI_MM232.FT_Close(ftHandle);
            return 0;
        }

        /// <summary>
        /// Reads the whole EEPROM, replaces only the serial number and writes every other field
        /// back unchanged. Returns -1 if the read fails, otherwise the status of write_EEPROM, so 0
        /// means the board was reprogrammed.
        /// </summary>
        public static int changeSerialNumber(string oldNumber, string newNumber)
        {
            //needs to read device data into buffer
            int stat = read_EEPROM(oldNumber);
            // Any nonzero status, including a nonzero close status added in read_EEPROM, aborts
            // before anything is written.
            if (stat != 0x00)
                return -1;

            // The board reopens under the new number after the port cycle, so oldNumber no longer
            // finds it.
            eEpromData.SerialNumber=newNumber;
            // Must use oldNumber: the device is still enumerated under it until write_EEPROM
            // cycles the port.
            return write_EEPROM(oldNumber);
        }
        /// <summary>
        /// Reads the EEPROM of the named board into the static eEpromData. Returns 1 if the open
        /// fails, otherwise the read status plus the close status, so 0 means both succeeded.
        /// </summary>
        private static unsafe int read_EEPROM(String deviceSerialNumber)
        {
            IntPtr ftHandle;
            StringBuilder bufStringBuilder = new StringBuilder(deviceSerialNumber);
            StringBuilder Manufacturer_C, ManufacturerId_C, Description_C, SerialNumber_C;
            Manufacturer_C = new StringBuilder(255);
            ManufacturerId_C = new StringBuilder(255);
            Description_C = new StringBuilder(255);
            SerialNumber_C = new StringBuilder(255);
            FTDI_MM232.ft_program_data program_Data;
            program_Data = new FTDI_MM232.ft_program_data();
            // Replaced on every call, so a failed open leaves eEpromData empty, with null strings.
            eEpromData = new BratadorUSB4.ft_program_data();

            // Open a listed FTDI Device
                    uint ftStatus = FTDI_MM232.FT_OpenEx(bufStringBuilder, FTDI_MM232.FT_OPEN_BY_SERIAL_NUMBER, &ftHandle);

                    // Returning here skips the allocations below, so there is nothing to free.
                    if (ftStatus != FTDI_MM232.FT_OK)
                    {
                        return 1;
                    }
          

          //allocate buffers for copying data
            IntPtr descriptionPtr = Marshal.AllocCoTaskMem(40);
            // Each string buffer is 40 bytes; the native read fills these through the pointers in
            // the struct.
            IntPtr manufacturerPtr = Marshal.AllocCoTaskMem(40);
            IntPtr manufacturerIdPtr = Marshal.AllocCoTaskMem(40);
            IntPtr serialNumberPtr = Marshal.AllocCoTaskMem(40);
            // Unmanaged copy of the struct, because the native call takes a raw pointer and fills
            // it in place.
            IntPtr program_Data_Ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(program_Data));
            // The string pointers must be set before StructureToPtr copies the struct out; setting
            // them afterwards would not reach the native copy.
            program_Data.Description = (char *)descriptionPtr.ToPointer();
            program_Data.Manufacturer = (char *)manufacturerPtr.ToPointer();
            program_Data.ManufacturerId = (char *)manufacturerIdPtr.ToPointer();
            program_Data.SerialNumber = (char *)serialNumberPtr.ToPointer();

          // false: the block is fresh and holds nothing to release yet.
          Marshal.StructureToPtr(program_Data, program_Data_Ptr, false);
      
            // The strings are returned through the StringBuilder arguments; the fields below read
            // them from there, not from the 40-byte buffers.
            ftStatus = FTDI_MM232.FT_EE_ReadEx(ftHandle, program_Data_Ptr.ToPointer(), Manufacturer_C, ManufacturerId_C, Description_C, SerialNumber_C);
            // Summing means any nonzero part gives a nonzero result; the result is a failure flag,
            // not a specific status code.
            ftStatus += FTDI_MM232.FT_Close(ftHandle);

            //copy the data into the eeprom structs
            program_Data = (FTDI_MM232.ft_program_data)Marshal.PtrToStructure(program_Data_Ptr, typeof(FTDI_MM232.ft_program_data));
            // Field-by-field copy converts the native layout, which uses char pointers, into the
            // managed struct, which uses strings.
            eEpromData.AIsHighCurrent = program_Data.AIsHighCurrent;
            eEpromData.AIsVCP = program_Data.AIsVCP;
            eEpromData.BIsHighCurrent = program_Data.BIsHighCurrent;
            eEpromData.BIsVCP = program_Data.BIsVCP;
            eEpromData.Cbus0 = program_Data.Cbus0;
            eEpromData.Cbus1 = program_Data.Cbus1;
            eEpromData.Cbus2 = program_Data.Cbus2;
            eEpromData.Cbus3 = program_Data.Cbus3;
            eEpromData.Cbus4 = program_Data.Cbus4;
            eEpromData.EndpointSize = program_Data.EndpointSize;
            eEpromData.HighDriveIOs = program_Data.HighDriveIOs;
            eEpromData.IFAIsFastSer = program_Data.IFAIsFastSer;
            eEpromData.IFAIsFifo = program_Data.IFAIsFifo;
            eEpromData.IFAIsFifoTar = program_Data.IFAIsFifoTar;
            eEpromData.IFBIsFastSer = program_Data.IFBIsFastSer;
            eEpromData.IFBIsFifo = program_Data.IFBIsFifo;
            eEpromData.IFBIsFifoTar = program_Data.IFBIsFifoTar;
            eEpromData.InvertCTS = program_Data.InvertCTS;
            eEpromData.InvertDCD = program_Data.InvertDCD;
            eEpromData.InvertDSR = program_Data.InvertDSR;
            eEpromData.InvertDTR = program_Data.InvertDTR;
            eEpromData.InvertRI = program_Data.InvertRI;
            eEpromData.InvertRTS = program_Data.InvertRTS;
            eEpromData.InvertRXD = program_Data.InvertRXD;
            eEpromData.InvertTXD = program_Data.InvertTXD;
            eEpromData.IsoIn = program_Data.IsoIn;
            eEpromData.IsoInA = program_Data.IsoInA;
            eEpromData.IsoInB = program_Data.IsoInB;
            eEpromData.IsoOut = program_Data.IsoOut;
            eEpromData.IsoOutA = program_Data.IsoOutA;
            eEpromData.IsoOutB = program_Data.IsoOutB;
            eEpromData.MaxPower = program_Data.MaxPower;
            eEpromData.PnP = program_Data.PnP;
            eEpromData.ProductId = program_Data.ProductId;
            eEpromData.PullDownEnable = program_Data.PullDownEnable;
            eEpromData.PullDownEnable5 = program_Data.PullDownEnable5;
            eEpromData.PullDownEnableR = program_Data.PullDownEnableR;
            eEpromData.RemoteWakeup = program_Data.RemoteWakeup;
            eEpromData.Rev4 = program_Data.Rev4;
            eEpromData.Rev5 = program_Data.Rev5;
            eEpromData.RIsVCP = program_Data.RIsVCP;
            eEpromData.SelfPowered = program_Data.SelfPowered;
            eEpromData.SerNumEnable = program_Data.SerNumEnable;
            eEpromData.SerNumEnable5 = program_Data.SerNumEnable5;
            eEpromData.SerNumEnableR = program_Data.SerNumEnableR;
            eEpromData.Signature1 = program_Data.Signature1;
            eEpromData.Signature2 = program_Data.Signature2;
            eEpromData.USBVersion = program_Data.USBVersion;
            eEpromData.USBVersion5 = program_Data.USBVersion5;
            eEpromData.USBVersionEnable = program_Data.USBVersionEnable;
            eEpromData.USBVersionEnable5 = program_Data.USBVersionEnable5;
            eEpromData.UseExtOsc = program_Data.UseExtOsc;
            eEpromData.VendorId = program_Data.VendorId;
            eEpromData.Version = program_Data.Version;
            
            // Strings come from the StringBuilders filled by FT_EE_ReadEx.
            eEpromData.Description = Description_C.ToString();
            eEpromData.Manufacturer = Manufacturer_C.ToString();
            eEpromData.ManufacturerId = ManufacturerId_C.ToString();
            eEpromData.SerialNumber = SerialNumber_C.ToString();
          
            

            //free the C memory
            Marshal.FreeCoTaskMem(program_Data_Ptr);
            // Freed after the copy, because program_Data still points into these buffers until
            // then.
            Marshal.FreeCoTaskMem(descriptionPtr);
            Marshal.FreeCoTaskMem(manufacturerPtr);
            Marshal.FreeCoTaskMem(manufacturerIdPtr);
            Marshal.FreeCoTaskMem(serialNumberPtr);


            return (int)ftStatus;
        }

        /// <summary>
        /// Programs the EEPROM of the named board from eEpromData and then cycles its port. Returns
        /// -1 when Description or Manufacturer is empty, 1 if the open fails, otherwise the program
        /// status plus the close status.
        /// </summary>
        private static unsafe int write_EEPROM(String deviceSerialNumber)
        {

           //----------------------sanity check data
            if (eEpromData.Description.Length <= 0 || eEpromData.Manufacturer.Length <= 0)
                return -1;

            //-----------------------------

            StringBuilder Manufacturer_C = new StringBuilder(eEpromData.Manufacturer);
            // These builders carry the strings to the native program call alongside the struct.
            StringBuilder ManufacturerId_C = new StringBuilder(eEpromData.ManufacturerId);
            StringBuilder Description_C = new StringBuilder(eEpromData.Description);
            StringBuilder SerialNumber_C = new StringBuilder(eEpromData.SerialNumber);
            
            
            FTDI_MM232.ft_program_data program_Data;
            program_Data = new FTDI_MM232.ft_program_data();
            IntPtr ftHandle;
            StringBuilder bufStringBuilder = new StringBuilder(deviceSerialNumber);

            // This repeats the emptiness check above; it also stops the write before the device is
            // opened.
            if (Manufacturer_C.Length <= 0 || Description_C.Length <= 0)
                return -1;

            // Open a listed FTDI Device
                    uint ftStatus = FTDI_MM232.FT_OpenEx(bufStringBuilder, FTDI_MM232.FT_OPEN_BY_SERIAL_NUMBER, &ftHandle);

                    // Returning here skips the allocations below, so nothing leaks.
                    if (ftStatus != FTDI_MM232.FT_OK)
                    {
                        return 1;
                    }
          

          
            // ANSI copies because the native struct holds one-byte char strings.
            IntPtr DescriptionPtr = Marshal.StringToCoTaskMemAnsi(eEpromData.Description);
            IntPtr ManufacturerPtr = Marshal.StringToCoTaskMemAnsi(eEpromData.Manufacturer);
            IntPtr ManufacturerIdPtr = Marshal.StringToCoTaskMemAnsi(eEpromData.ManufacturerId);
            IntPtr SerialNumberPtr = Marshal.StringToCoTaskMemAnsi(eEpromData.SerialNumber);
            IntPtr program_Data_Ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(program_Data));
            // As in read_EEPROM, the pointers must be set before StructureToPtr.
            program_Data.Description = (char*)DescriptionPtr.ToPointer();
            program_Data.Manufacturer = (char*)ManufacturerPtr.ToPointer();
            program_Data.ManufacturerId = (char *)ManufacturerIdPtr.ToPointer();
            program_Data.SerialNumber = (char*)SerialNumberPtr.ToPointer();

                program_Data.AIsHighCurrent = eEpromData.AIsHighCurrent;
                program_Data.AIsVCP = eEpromData.AIsVCP;
                program_Data.BIsHighCurrent = eEpromData.BIsHighCurrent;
                program_Data.BIsVCP = eEpromData.BIsVCP;
                program_Data.Cbus0 = eEpromData.Cbus0;
                program_Data.Cbus1 = eEpromData.Cbus1;
                program_Data.Cbus2 = eEpromData.Cbus2;
                program_Data.Cbus3 = eEpromData.Cbus3;
                program_Data.Cbus4 = eEpromData.Cbus4;
                program_Data.EndpointSize = eEpromData.EndpointSize;
                program_Data.HighDriveIOs = eEpromData.HighDriveIOs;
                program_Data.IFAIsFastSer = eEpromData.IFAIsFastSer;
                program_Data.IFAIsFifo = eEpromData.IFAIsFifo;
                program_Data.IFAIsFifoTar = eEpromData.IFAIsFifoTar;
                program_Data.IFBIsFastSer = eEpromData.IFBIsFastSer;
                program_Data.IFBIsFifo = eEpromData.IFBIsFifo;
                program_Data.IFBIsFifoTar = eEpromData.IFBIsFifoTar;
                program_Data.InvertCTS = eEpromData.InvertCTS;
                program_Data.InvertDCD = eEpromData.InvertDCD;
                program_Data.InvertDSR = eEpromData.InvertDSR;
                program_Data.InvertDTR = eEpromData.InvertDTR;
                program_Data.InvertRI = eEpromData.InvertRI;
                program_Data.InvertRTS = eEpromData.InvertRTS;
                program_Data.InvertRXD = eEpromData.InvertRXD;
                program_Data.InvertTXD = eEpromData.InvertTXD;
                program_Data.IsoIn = eEpromData.IsoIn;
                program_Data.IsoInA = eEpromData.IsoInA;
                program_Data.IsoInB = eEpromData.IsoInB;
                program_Data.IsoOut = eEpromData.IsoOut;
                program_Data.IsoOutA = eEpromData.IsoOutA;
                program_Data.IsoOutB = eEpromData.IsoOutB;
                program_Data.MaxPower = eEpromData.MaxPower;
                program_Data.PnP = eEpromData.PnP;
                program_Data.ProductId = eEpromData.ProductId;
                program_Data.PullDownEnable = eEpromData.PullDownEnable;
                program_Data.PullDownEnable5 = eEpromData.PullDownEnable5;
                program_Data.PullDownEnableR = eEpromData.PullDownEnableR;
                program_Data.RemoteWakeup = eEpromData.RemoteWakeup;
                program_Data.Rev4 = eEpromData.Rev4;
                program_Data.Rev5 = eEpromData.Rev5;
                program_Data.RIsVCP = eEpromData.RIsVCP;
                program_Data.SelfPowered = eEpromData.SelfPowered;
                program_Data.SerNumEnable = eEpromData.SerNumEnable;
                program_Data.SerNumEnable5 = eEpromData.SerNumEnable5;
                program_Data.SerNumEnableR = eEpromData.SerNumEnableR;
                // Signature words and Version are fixed here rather than copied from what was
                // read.
                program_Data.Signature1 = 0x00000000;
                program_Data.Signature2 = 0xffffffff;
                program_Data.USBVersion = eEpromData.USBVersion;
                program_Data.USBVersion5 = eEpromData.USBVersion5;
                program_Data.USBVersionEnable = eEpromData.USBVersionEnable;
                program_Data.USBVersionEnable5 = eEpromData.USBVersionEnable5;
                program_Data.UseExtOsc = eEpromData.UseExtOsc;
                program_Data.VendorId = eEpromData.VendorId;
                // Version selects the EEPROM structure layout the driver expects.
                program_Data.Version = 0x00000002;
            //end constant assignment


                Marshal.StructureToPtr(program_Data, program_Data_Ptr, false); 
            
          

      
            // Any native value not copied into program_Data above is written as zero.
            ftStatus = FTDI_MM232.FT_EE_ProgramEx(ftHandle, program_Data_Ptr.ToPointer(), Manufacturer_C, ManufacturerId_C, Description_C, SerialNumber_C);


            // Re-enumerates the device so the new EEPROM contents, including a new serial number,
            // take effect. The handle is closed right after.
            FTDI_MM232.FT_CyclePort(ftHandle);


            ftStatus += FTDI_MM232.FT_Close(ftHandle);

          

             // free memory in the C side
              Marshal.FreeCoTaskMem(program_Data_Ptr);
              // Freed only after programming, because the native struct points into these buffers.
              Marshal.FreeCoTaskMem(DescriptionPtr);
              Marshal.FreeCoTaskMem(ManufacturerPtr);
              Marshal.FreeCoTaskMem(ManufacturerIdPtr);
              Marshal.FreeCoTaskMem(SerialNumberPtr);
            

            
			return (int) ftStatus;
        }

        /// <summary>
        /// Reads one byte from the board. On open failure it returns -1.
        /// </summary>
        private static unsafe int readNibble(String deviceSerialNumber)
        {
            IntPtr ftHandle;
            uint BytesRead;
            StringBuilder bufStringBuilder = new StringBuilder(deviceSerialNumber);
            byte b = 0;

            // Open a listed FTDI Device
            uint ftStatus = FTDI_MM232.FT_OpenEx(bufStringBuilder, FTDI_MM232.FT_OPEN_BY_SERIAL_NUMBER, &ftHandle);

            if (ftStatus != FTDI_MM232.FT_OK)
            {
                return -1;
            }

            FTDI_MM232.FT_Read(ftHandle, &b, 1, &BytesRead);

            ftStatus = FTDI_MM232.FT_Close(ftHandle);
            // If the read returns no data, b stays 0.
            return b;
        }

        //finds the relay boards attached
        public static unsafe void listBRATADORRelays()
        {
            uint NumDevs;
            uint Flags;
            uint ID;
            uint Type;
            uint LocId;
            // 255-character buffers for the native description and serial number strings.
            StringBuilder serialNumberBuffer = new StringBuilder(255);
            IntPtr ftHandleTemp;
            StringBuilder descriptionBuffer = new StringBuilder(255);

            // The count is taken here and then refreshed by FT_CreateDeviceInfoList, which builds
            // the table that FT_GetDeviceInfoDetail reads.
            FTDI_MM232.FT_ListDevices(&NumDevs, &Flags, FTDI_MM232.FT_LIST_NUMBER_ONLY);
            write("\n\n\nFTDI Devices = " + NumDevs);
            write("");

            FTDI_MM232.FT_CreateDeviceInfoList(&NumDevs);
            write("Device\t\t\tSerialNumber");
            write("----------------------------------------------------------");
            write("");

            serialNumbers.Clear();

            for (int i = 0; i < NumDevs; i++)
            {
                FTDI_MM232.FT_GetDeviceInfoDetail((uint)i, &Flags, &Type, &ID, &LocId, serialNumberBuffer, descriptionBuffer, &ftHandleTemp);
                // Exact match is required; other FTDI devices on the bus are skipped.
                if (descriptionBuffer.ToString() == "BRATADOR USB RELAY")
                {
                    write(descriptionBuffer.ToString() + "\t\t" + serialNumberBuffer.ToString());
                    serialNumbers.Add(serialNumberBuffer.ToString());
                }
            }

            write("\n\n\n");
        }

        //gets the relay states, one bit per relay, or -1 if the board does not open
        public static int getBits(string serialNumber)
        {
            int read = readNibble(serialNumber);
            if (read < 0)
                return -1;
            byte bits = (byte)read;
            bits = (byte)~bits;
            bits &= 0x0F;
            return bits;
        }

        //switches the relays in mask on or off
        public static unsafe int setBits(string serialNumber, byte mask, bool on)
        {
            uint ftStatus;
            uint BytesWritten;
            IntPtr ftHandle;
            StringBuilder bufStringBuilder = new StringBuilder(serialNumber);
            byte bits = 0;

            // Open a listed FTDI Device
            ftStatus = FTDI_MM232.FT_OpenEx(bufStringBuilder, FTDI_MM232.FT_OPEN_BY_SERIAL_NUMBER, &ftHandle);

            if (ftStatus != FTDI_MM232.FT_OK)
            {
                write("Device did not open, returned = " + ftStatus);
                return 1;
            }

            // Bit mode is checked first so that a board that is already set up is not reset, which
            // would drop the relays.
            byte mode;
            ftStatus = FTDI_MM232.FT_GetBitMode(ftHandle, &mode);
            if (ftStatus != FTDI_MM232.FT_OK)
            {
                FTDI_MM232.FT_Close(ftHandle);
                return 1;
            }

            //board not yet in bit bang mode, set it up with all relays off
            if ((mode >> 4) > 0)
            {
                // The 0xF0 argument puts the low four lines in the direction that lets the board
                // read them. The mode value 1 is asynchronous bit-bang.
                ftStatus = FTDI_MM232.FT_SetBitMode(ftHandle, 0xF0, 1);
                if (ftStatus != FTDI_MM232.FT_OK)
                {
                    write("Error setting bit mode, returned = " + ftStatus);
                    FTDI_MM232.FT_Close(ftHandle);
                    return 2;
                }

                FTDI_MM232.FT_SetBitMode(ftHandle, 0xF0, 1);
                // Writes 0x0F, which is all relays off in the active-low convention, before all
                // eight lines are switched on at 0xFF.
                bits = 0x0F;
                FTDI_MM232.FT_Write(ftHandle, &bits, 1, &BytesWritten);
                FTDI_MM232.FT_SetBitMode(ftHandle, 0xFF, 1);
            }

            FTDI_MM232.FT_Read(ftHandle, &bits, 1, &BytesWritten);
            // The byte is inverted to active-high, the mask is applied, then it is inverted back.
            // Example: read 0xFF, mask 0x02 on, result 0xFD.
            bits = (byte)~bits;
            if (on)
                bits |= mask;
            else
                bits &= (byte)~mask;
            bits = (byte)~bits;
            FTDI_MM232.FT_Write(ftHandle, &bits, 1, &BytesWritten);

            ftStatus = FTDI_MM232.FT_Close(ftHandle);
            return 0;
        }

        #region Native Structure
        /// <summary>
        /// Managed mirror of the EEPROM fields. It uses strings instead of pointers, so it is not
        /// the layout passed to native code; FTDI_MM232.ft_program_data is.
        /// </summary>
        public struct ft_program_data
        {

            public uint Signature1;
            public uint Signature2;
            public uint Version;			/* EEPROM structure version */

            public ushort VendorId;			/* 0x0403			  */
            public ushort ProductId;			/* 0x6001			  */
            public string Manufacturer;	/* "FTDI"			  */
            public string ManufacturerId;	/* "FT"				  */

            public string Description;		/* "USB HS Serial Converter"      */
            public string SerialNumber;   /* "FT000001" if fixed, or NULL   */

            public ushort MaxPower;			/* 0 < MaxPower <= 500		  */
            public ushort PnP;				/* 0 = disabled, 1 = enabled	  */
            public ushort SelfPowered;			/* 0 = bus powered, 1 = self powered	  */
            public ushort RemoteWakeup;			/* 0 = not capable, 1 = capable	  */

            //
            // Rev4 extensions
            //
            public char Rev4;  /* non-zero if Rev4 chip, zero otherwise*/
            public char IsoIn; /* non-zero if in endpoint is isochronous*/
            public char IsoOut; /* non-zero if out endpoint is isochronous*/
            public char PullDownEnable; /* non-zero if pull down enabled */
            public char SerNumEnable;  /* non-zero if serial number to be used */
            public char USBVersionEnable;   /* non-zero if chip uses USBVersion*/
            public ushort USBVersion; /* BCD (0x0200 => USB2)*/

            //
            // Rev 5 (FT2232C) extensions
            //
            public char Rev5;  /* non-zero if Rev5 chip, zero otherwise*/
            public char IsoInA; /* non-zero if in endpoint is isochronous*/
            public char IsoInB; /* non-zero if in endpoint is isochronous*/
            public char IsoOutA; /* non-zero if out endpoint is isochronous*/
            public char IsoOutB; /* non-zero if out endpoint is isochronous*/
            public char PullDownEnable5; /* non-zero if pull down enabled */
            public char SerNumEnable5;  /* non-zero if serial number to be used */
            public char USBVersionEnable5;   /* non-zero if chip uses USBVersion      */
            public ushort USBVersion5; /* BCD (0x0200 => USB2)      */
            public char AIsHighCurrent; /* non-zero if interface is high current*/
            public char BIsHighCurrent; /* non-zero if interface is high current*/
            public char IFAIsFifo;  /* non-zero if interface is 245 FIFO    */
            public char IFAIsFifoTar;   /* non-zero if interface is 245 FIFO CPU target */
            public char IFAIsFastSer;   /* non-zero if interface is Fast serial         */
            public char AIsVCP; /* non-zero if interface is to use VCP drivers  */
            public char IFBIsFifo;  /* non-zero if interface is 245 FIFO    */
            public char IFBIsFifoTar;   /* non-zero if interface is 245 FIFO CPU target */
            public char IFBIsFastSer;   /* non-zero if interface is Fast serial         */
            public char BIsVCP; /* non-zero if interface is to use VCP drivers  */

            //
            // Rev 7 (FT232R) extensions
            //
            public char UseExtOsc;  /* Use External Oscillator   */
            public char HighDriveIOs;   /* High Drive I/Os   */
            public char EndpointSize;   /* Endpoint size   */
            public char PullDownEnableR;    /* non-zero if pull down enabled */
            public char SerNumEnableR;  /* non-zero if serial number to be used */

            public char InvertTXD;             /* non-zero if invert TXD */
            public char InvertRXD;             /* non-zero if invert RXD */
            public char InvertRTS;             /* non-zero if invert RTS */
            public char InvertCTS;             /* non-zero if invert CTS */
            public char InvertDTR;             /* non-zero if invert DTR */
            public char InvertDSR;             /* non-zero if invert DSR */
            public char InvertDCD;             /* non-zero if invert DCD */
            public char InvertRI;              /* non-zero if invert RI */

            public char Cbus0;                 /* Cbus Mux control */
            public char Cbus1;                 /* Cbus Mux control */
            public char Cbus2;                 /* Cbus Mux control */
            public char Cbus3;                 /* Cbus Mux control */
            public char Cbus4;                 /* Cbus Mux control */
            public char RIsVCP;                /* non-zero if using VCP driver  */
        };

        #endregion
    }
}
