/*
 * Declares bindings to the FTDI D2XX driver library FTD2XX.dll, with its status codes, option
 * flags and EEPROM data record. A caller opens a device to get an IntPtr handle, configures it
 * (baud rate, data characteristics, flow control, timeouts or bit mode), moves bytes with FT_Write
 * and FT_Read, and gives the handle back with FT_Close. Every import returns a uint status to
 * compare with the FT_ constants, where FT_OK means success. Imports that take raw pointers are
 * unsafe, so the pointed-to memory must stay fixed for the whole call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Top16II
{
    /// <summary>
    /// Holds no state; every member is a constant or an extern, so calls from different places
    /// share only the native driver's handles.
    /// </summary>
    public static class FTDI_MM232
    {
        /// <summary>
        /// Passed to the EEPROM calls through a void*, so the runtime does no marshaling and the
        /// driver reads the fields as they lie in memory; their order must not change.
        /// </summary>
        public struct ft_program_data
        {
            /// <summary>
            /// The signature and version fields must be filled in before a read or program call,
            /// because they tell the driver which layout of this record the caller uses.
            /// </summary>
            public uint Signature1;
            public uint Signature2;
            public uint Version;
            public ushort VendorId;
            public ushort ProductId;
            /// <summary>
            /// These four pointers are separate from the StringBuilder arguments of the EEPROM
            /// calls, which carry the same strings.
            /// </summary>
            public unsafe char* Manufacturer;
            public unsafe char* ManufacturerId;
            public unsafe char* Description;
            public unsafe char* SerialNumber;
            public ushort MaxPower;
            public ushort PnP;
            public ushort SelfPowered;
            public ushort RemoteWakeup;
            public char Rev4;
            public char IsoIn;
            public char IsoOut;
            public char PullDownEnable;
            public char SerNumEnable;
            public char USBVersionEnable;
            public ushort USBVersion;
            public char Rev5;
            public char IsoInA;
            public char IsoInB;
            public char IsoOutA;
            public char IsoOutB;
            public char PullDownEnable5;
            public char SerNumEnable5;
            public char USBVersionEnable5;
            public ushort USBVersion5;
            public char AIsHighCurrent;
            public char BIsHighCurrent;
            public char IFAIsFifo;
            public char IFAIsFifoTar;
            public char IFAIsFastSer;
            public char AIsVCP;
            public char IFBIsFifo;
            public char IFBIsFifoTar;
            public char IFBIsFastSer;
            public char BIsVCP;
            public char UseExtOsc;
            public char HighDriveIOs;
            public char EndpointSize;
            public char PullDownEnableR;
            public char SerNumEnableR;
            public char InvertTXD;
            public char InvertRXD;
            public char InvertRTS;
            public char InvertCTS;
            public char InvertDTR;
            public char InvertDSR;
            public char InvertDCD;
            public char InvertRI;
            public char Cbus0;
            public char Cbus1;
            public char Cbus2;
            public char Cbus3;
            public char Cbus4;
            public char RIsVCP;
        }

        /// <summary>
        /// Status codes returned by every import; anything other than zero is a failure.
        /// </summary>
        public const uint FT_OK = 0;
        public const uint FT_INVALID_HANDLE = 1;
        public const uint FT_DEVICE_NOT_FOUND = 2;
        public const uint FT_DEVICE_NOT_OPENED = 3;
        public const uint FT_IO_ERROR = 4;
        public const uint FT_INSUFFICIENT_RESOURCES = 5;
        public const uint FT_INVALID_PARAMETER = 6;
        public const uint FT_INVALID_BAUD_RATE = 7;
        public const uint FT_DEVICE_NOT_OPENED_FOR_ERASE = 8;
        public const uint FT_DEVICE_NOT_OPENED_FOR_WRITE = 9;
        public const uint FT_FAILED_TO_WRITE_DEVICE = 10;
        public const uint FT_EEPROM_READ_FAILED = 11;
        public const uint FT_EEPROM_WRITE_FAILED = 12;
        public const uint FT_EEPROM_ERASE_FAILED = 13;
        public const uint FT_EEPROM_NOT_PRESENT = 14;
        public const uint FT_EEPROM_NOT_PROGRAMMED = 15;
        public const uint FT_INVALID_ARGS = 16;
        public const uint FT_NOT_SUPPORTED = 17;
        public const uint FT_OTHER_ERROR = 18;

        // OpenEx Flags
        public const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
        public const uint FT_OPEN_BY_DESCRIPTION = 2;
        /// <summary>
        /// The open flags are single bits, but FT_OpenEx takes one of them, and it decides how the
        /// driver reads its first argument.
        /// </summary>
        public const uint FT_OPEN_BY_LOCATION = 4;

        // ListDevices Flags
        public const uint FT_LIST_NUMBER_ONLY = 0x80000000;
        /// <summary>
        /// The listing flags are high bits, so they can be OR'd with each other without touching
        /// low values.
        /// </summary>
        public const uint FT_LIST_BY_INDEX = 0x40000000;
        public const uint FT_LIST_ALL = 0x20000000;

        // Purge Flags
        public const uint FT_PURGE_RX = 1;
        /// <summary>
        /// The purge masks combine: FT_PURGE_RX | FT_PURGE_TX gives 3 and clears both buffers.
        /// </summary>
        public const uint FT_PURGE_TX = 2;

        // Flow Control
        public const ushort FT_FLOW_NONE = 0;
        /// <summary>
        /// Each flow-control mode is a separate bit in the high byte of the ushort.
        /// </summary>
        public const ushort FT_FLOW_RTS_CTS = 0x0100;
        public const ushort FT_FLOW_DTR_DSR = 0x0200;
        public const ushort FT_FLOW_XON_XOFF = 0x0400;

        // Data Bits
        public const char FT_BITS_8 = (char)8;
        public const char FT_BITS_7 = (char)7;

        // Stop Bits
        public const char FT_STOP_BITS_1 = (char)0;
        /// <summary>
        /// Stop-bit values are codes, not counts: 0 selects one stop bit and 2 selects two.
        /// </summary>
        public const char FT_STOP_BITS_2 = (char)2;

        // Parity
        public const char FT_PARITY_NONE = (char)0;
        public const char FT_PARITY_ODD = (char)1;
        public const char FT_PARITY_EVEN = (char)2;
        public const char FT_PARITY_MARK = (char)3;
        public const char FT_PARITY_SPACE = (char)4;

        // Baud Rate
        public const uint FT_BAUD_115200 = 115200;

        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_ListDevices(void* pvArg1, void* pvArg2, uint dwFlags);

        /// <summary>
        /// Builds the driver's device list and writes its length; FT_GetDeviceInfoDetail reads from
        /// that list, with indexes from 0 to the count minus one.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_CreateDeviceInfoList(uint* lpdwNumDevs);

        /// <summary>
        /// The StringBuilders receive the EEPROM strings, so they need enough capacity before the
        /// call.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_EE_ReadEx(IntPtr ftHandle, void* pData, StringBuilder Manufacturer, StringBuilder ManufacturerId, StringBuilder Description, StringBuilder SerialNumber);

        /// <summary>
        /// bytesRead points to a uint that receives how many bytes actually arrived, which may be
        /// fewer than requested when the read times out.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_Read(IntPtr ftHandle, void* buffer, uint bytesToRead, void* bytesRead);

        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_GetDeviceInfoDetail(uint dwIndex, uint* lpdwFlags, uint* lpdwType, uint* lpdwID, uint* lpdwLocId, StringBuilder pcSerialNumber, StringBuilder pcDescription, IntPtr* ftHandle);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_SetBitMode(IntPtr ftHandle, byte ucMask, byte ucMode);

        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_GetBitMode(IntPtr ftHandle, void* ucMode);

        /// <summary>
        /// On FT_OK the new handle is written through ftHandle and stays valid until FT_Close.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_OpenEx(StringBuilder pvArg1, uint dwFlags, IntPtr* ftHandle);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_Close(IntPtr ftHandle);

        /// <summary>
        /// Check lpdwBytesWritten as well as the status, because the driver may write fewer bytes
        /// than requested.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_Write(IntPtr ftHandle, void* lpBuffer, uint dwBytesToWrite, uint* lpdwBytesWritten);

        [DllImport("FTD2XX.dll")]
        public static extern unsafe uint FT_EE_ProgramEx(IntPtr ftHandle, void* pData, StringBuilder Manufacturer, StringBuilder ManufacturerId, StringBuilder Description, StringBuilder SerialNumber);

        /// <summary>
        /// The device re-enumerates on the bus after this call.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern uint FT_CyclePort(IntPtr ftHandle);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_SetFlowControl(IntPtr ftHandle, ushort usFlowControl, char uXon, char uXoff);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_SetDataCharacteristics(IntPtr ftHandle, char WordLength, char uStopBits, char uParity);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_SetBaudRate(IntPtr ftHandle, uint dwBaudRate);

        /// <summary>
        /// Both timeouts are in milliseconds and limit how long FT_Read and FT_Write block.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern uint FT_SetTimeouts(IntPtr ftHandle, uint dwReadTimeout, uint dwWriteTimeout);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_Purge(IntPtr ftHandle, uint dwMask);
    }
}
