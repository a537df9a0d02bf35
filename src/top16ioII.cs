/*
 * Drives TOP16II boards through the FTDI D2XX API with short ASCII commands. OpenTOP16DIOBoard
 * opens a board by serial number and sets it to 115200 baud, 8N1, no flow control and 500 ms
 * timeouts; the command methods then take that handle. Each command method writes a "#..." command
 * ended by CR and reads a fixed-length reply that must begin with '>'. On a bad reply it purges
 * both buffers and retries, up to three attempts, or one for SetPWM. A static mutex serializes the
 * command methods and the device scan, and the scan refills the shared serialNumbers list that
 * both getters return.
 */
using System;
using System.Threading;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace Top16II
{
	public class top16ioII
	{
        /// <summary>
        /// Filled only by listBRATADORTop16dio and cleared on each scan; both getters return this
        /// same instance, so a reference held by a caller changes after a rescan.
        /// </summary>
        private static ArrayList serialNumbers = new ArrayList();
		/// <summary>
		/// One process-wide mutex taken by every command method and the scan and released on each
		/// of their return paths, so commands on different handles are serialized too.
		/// </summary>
		private static Mutex mut=new Mutex();

        /// <summary>
        /// Maps '0'-'9' to 0-9 and uppercase 'A'-'F' to 10-15; any other character, lowercase
        /// included, gives -1.
        /// </summary>
        private static int hexcharToNibble(char hex)
        {
            int hexVal=0;


            if (hex >= '0' && hex <= '9')
            {
                // hexVal starts at 0, so the OR acts as a plain assignment.
                hexVal |= hex - '0';
            }
            else if(hex >= 'A' && hex <= 'F')
            {
                hexVal = 10 + (hex - 'A');
            }
            else
                hexVal = -1;

            return hexVal;
        }           

        /// <summary>
        /// Maps 0-9 to '0'-'9' and 10-15 to 'A'-'F'; values above 15 come back as 'X'.
        /// </summary>
        private static char nibbleToHexchar(byte b)
        {
            char hex='X';
            if (b >= 0 && b <= 9)
            {

                hex = (char)(b + '0');
            }
            else if (b >= 9 && b <= 15)
            {
                hex = (char)((b-10) + 'A');
            }

            return hex;
        }                


        private static void write(String s)
        {
            System.Console.Out.WriteLine(s);
        }

        //gets serial numbers
        public static ArrayList getSerialNumbers()
        {
            listBRATADORTop16dio();
            return serialNumbers;
        }
        public static ArrayList getSerialNumbersNoScan()
        {
            return serialNumbers;
        }    
        
        /// <summary>
        /// Returns IntPtr.Zero if the board cannot be opened or if any of the setup calls below
        /// fails; otherwise the caller owns the handle and must pass it to CloseTop16DIOBoard.
        /// </summary>
        public static unsafe IntPtr OpenTOP16DIOBoard(String boardName)
        {

           

            IntPtr handle;
            StringBuilder bufStringBuilder = new StringBuilder(boardName);
          
            // Open a listed FTDI Device
            uint ftStatus = FTDI_MM232.FT_OpenEx(bufStringBuilder, FTDI_MM232.FT_OPEN_BY_SERIAL_NUMBER, &handle);

            if (ftStatus != FTDI_MM232.FT_OK)
            {
                //Could not open FTDI device return null
                return IntPtr.Zero;
            }


            // The statuses are summed, so a nonzero status from any of these five calls makes the
            // total differ from FT_OK and the handle is closed.
            ftStatus += FTDI_MM232.FT_SetFlowControl(handle, FTDI_MM232.FT_FLOW_NONE, '\0', '\0');
            ftStatus += FTDI_MM232.FT_SetDataCharacteristics(handle, FTDI_MM232.FT_BITS_8, FTDI_MM232.FT_STOP_BITS_1, FTDI_MM232.FT_PARITY_NONE);
            ftStatus += FTDI_MM232.FT_SetBaudRate (handle, FTDI_MM232.FT_BAUD_115200);
                // The 500 ms read and write timeouts bound how long each FT_Read in the command
                // methods waits for a reply.
                ftStatus += FTDI_MM232.FT_SetTimeouts(handle, 500, 500);
                // Clears any stale bytes so that the first reply read belongs to the first
                // command.
                ftStatus += FTDI_MM232.FT_Purge(handle, FTDI_MM232.FT_PURGE_RX | FTDI_MM232.FT_PURGE_TX);

            if (ftStatus != FTDI_MM232.FT_OK)
            {
                FTDI_MM232.FT_Close(handle);
                return IntPtr.Zero;
            }


          
            return handle;

        }
		
        /// <summary>
        /// Does not take the mutex, so it should not be called while a command on the same handle
        /// is running.
        /// </summary>
        public static uint CloseTop16DIOBoard(IntPtr Handle)
        {
            return FTDI_MM232.FT_Close(Handle);
        }

        /// <summary>
        /// Returns 0 on success and -4 on a write or read error or after three bad replies.
        /// </summary>
        public static unsafe int SetOutputs(IntPtr Handle, byte mask, byte set)
        {
			mut.WaitOne();
            int retVal;

            uint BytesWritten;
            int returnVal = -1;

            bool fail = true;
            int  count = 3;

            string str="";
            string cmdStr="";

            // set > 0 selects "#FF", otherwise "#00", followed by the mask as two hex digits; mask
            // 0x3C with set 1 gives "#FF3C\r", which is six bytes.
            if (set>0)
				cmdStr = String.Format("#FF" + nibbleToHexchar((byte)((mask&0xF0)>>4)) + nibbleToHexchar((byte)(mask&0x0F)) + "\r");
			else 
				cmdStr = String.Format("#00" + nibbleToHexchar((byte)((mask&0xF0)>>4)) + nibbleToHexchar((byte)(mask&0x0F)) + "\r");
            while (fail && count>0)
			{
				fail=false;
				count--;
				
				IntPtr TxPtr = Marshal.StringToCoTaskMemAnsi(cmdStr);

				// Exactly six bytes are sent, the full length of cmdStr.
				retVal = (int)FTDI_MM232.FT_Write(Handle, (void*)TxPtr, 6, &BytesWritten);

				Marshal.FreeCoTaskMem(TxPtr);
	        
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -4;
				}

				IntPtr RxPtr = Marshal.AllocCoTaskMem(100);

				// BytesWritten is reused here as the count of bytes read, and str is built from
				// only those bytes.
				retVal = (int)FTDI_MM232.FT_Read(Handle, (void*)RxPtr, 5, &BytesWritten);
				str = Marshal.PtrToStringAnsi(RxPtr, (int)BytesWritten);

				Marshal.FreeCoTaskMem(RxPtr);
	        
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -4;
				}

				// A reply counts as good if it has five bytes and starts with '>'; the other four
				// bytes are not checked.
				if (BytesWritten >= 5 && str.Length>=5)
				{
					//test for cmd char
					if (!(str[0] == '>'))
					{
						fail=true;
					}
					else
						returnVal=0;
				}
				else
				{
                    fail = true;
				}

				// Purging after a bad reply keeps leftover bytes from being read as the reply to
				// the next attempt.
				if (fail)
					FTDI_MM232.FT_Purge (Handle, FTDI_MM232.FT_PURGE_RX | FTDI_MM232.FT_PURGE_TX);

			}
			
			
			if(fail==true)
			{
				mut.ReleaseMutex();
				return -4;  //Invalid data Returned
			}
			mut.ReleaseMutex();
			return returnVal;
        }

        /// <summary>
        /// Returns the input state 0 or 1, -4 if the write fails, -5 if the read fails, or -6 after
        /// three invalid replies.
        /// </summary>
        public static unsafe int getInput(IntPtr Handle, int input)
		{
			mut.WaitOne();
			int retVal;
			uint BytesWritten;
			
			int returnVal=-1;

            bool fail = true;
            int count = 3;

			string str="";
            string cmdStr = "";

			// The input number is sent as the raw character with that code, not as a hex digit:
			// input 3 sends character code 3, not '3'; values above 255 are cut to their low byte.
			cmdStr = "#x" + Convert.ToChar((byte)(input)) + "\r";
            while (fail && count > 0)
            {
                fail = false;
                count--;
				IntPtr TxPtr = Marshal.StringToCoTaskMemAnsi(cmdStr);

				retVal = (int)FTDI_MM232.FT_Write(Handle, (void*)TxPtr, 4, &BytesWritten);

				Marshal.FreeCoTaskMem(TxPtr);
	        
				if (retVal != 0)
				{
					
					mut.ReleaseMutex();
					return -4;//Unable to Write Data to Board Check Wires
				}


				IntPtr RxPtr = Marshal.AllocCoTaskMem(100);

				// The reply is three bytes: '>', a state digit, and one more byte that is not
				// examined.
				retVal = (int)FTDI_MM232.FT_Read(Handle, (void*)RxPtr, 3, &BytesWritten);
				str = Marshal.PtrToStringAnsi(RxPtr, (int)BytesWritten);

				Marshal.FreeCoTaskMem(RxPtr);
				
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -5; //FT_OTHER_ERROR - Board did not respond
				}
				
				
				if (BytesWritten >= 3 && str.Length>=3)
				{
					//test for cmd char
					if (str[0] != '>') //should start with '>'
                    {
                        fail = true;
                    }
                    else
                    {
                        // Only '0' or '1' is accepted; any other hex digit, or a non-hex character
                        // mapped to -1, triggers a retry.
                        returnVal = hexcharToNibble(str[1]);
                        if (returnVal>1 || returnVal<0)
                        {
                            fail = true;
                        }
                    }
				}
				else
				{
                    fail = true;
				}

                if (fail)
                    FTDI_MM232.FT_Purge(Handle, FTDI_MM232.FT_PURGE_RX | FTDI_MM232.FT_PURGE_TX);
            }


            if (fail == true)
            {
                mut.ReleaseMutex();
                return (-6);  //Invalid data Returned
            }
            mut.ReleaseMutex();
            return returnVal;
		}


        /// <summary>
        /// Sends "#p", the output nibble, two hex PWM digits, then CR. pwm 5 becomes "05". There is
        /// a single attempt, since count starts at 1.
        /// </summary>
        public static unsafe int SetPWM(IntPtr Handle, byte pwm, byte output)
		{
			mut.WaitOne();
			int retVal;
			uint BytesWritten;

			bool fail = true;
			int count = 1;
			
			string str="";
			string cmdStr="";

            // Both branches produce two PWM digits; the first writes the leading '0' directly.
            // output 2 with pwm 200 (0xC8) gives "#p2C8\r", and pwm 5 gives "#p205\r".
            if (pwm <= 15)
			    cmdStr = String.Format("#p" + nibbleToHexchar((byte)(output&0x0f)) + "0"  + nibbleToHexchar((byte)(pwm&0x0f)) + "\r");
			else
                cmdStr = String.Format("#p" + nibbleToHexchar((byte)(output&0x0f)) + nibbleToHexchar((byte)((pwm&0xF0)>>4)) + nibbleToHexchar((byte)(pwm&0x0f)) + "\r");
					
            while (fail && count > 0)
			{
				fail=false;
				count--;
				IntPtr TxPtr = Marshal.StringToCoTaskMemAnsi(cmdStr);

				retVal = (int)FTDI_MM232.FT_Write(Handle, (void*)TxPtr, 6, &BytesWritten);

				Marshal.FreeCoTaskMem(TxPtr);
	        
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -4; 	//Unable to Write Data to Board Check Wires
				}

				IntPtr RxPtr = Marshal.AllocCoTaskMem(100);

				// The reply must be at least four bytes long; only its first byte is checked for
				// '>'.
				retVal = (int)FTDI_MM232.FT_Read(Handle, (void*)RxPtr, 4, &BytesWritten);
				str = Marshal.PtrToStringAnsi(RxPtr, (int)BytesWritten);

				Marshal.FreeCoTaskMem(RxPtr);
	        
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -4;
				}

				if (BytesWritten >= 4)
				{
					//test for cmd char
					if (str[0]!='>')
					{
						fail=true;
					}
                }
                else
                    fail = true;
	              
                if (fail)
					FTDI_MM232.FT_Purge (Handle, FTDI_MM232.FT_PURGE_RX | FTDI_MM232.FT_PURGE_TX);

            }


			if(fail==true)
			{
				mut.ReleaseMutex();
				return -4; //Invalid data Returned
			}
			mut.ReleaseMutex();
			return 0;
        }
        
        /// <summary>
        /// Returns the parsed reading, or -4 for an input outside 1-8, an I/O error, or three bad
        /// replies.
        /// </summary>
        public static unsafe double readAnalogInput(IntPtr Handle, int input)
		{
			mut.WaitOne();
			int retVal;
			uint BytesWritten;
			
            bool fail = true;
			int count=3;
			
			double rv=0;
			
			string str="";
			string cmdStr="";

			if (input<1 || input>8)
			{
				mut.ReleaseMutex();
				return -4; //bad input message
			}
			
			// Inputs 1-8 become a single digit, so input 5 sends "#z5\r", four bytes.
			cmdStr = String.Format("#z"  + nibbleToHexchar((byte)(input)) + "\r");
            while (fail && count > 0)
            {
                fail = false;
				count--;
				
				IntPtr TxPtr = Marshal.StringToCoTaskMemAnsi(cmdStr);

				retVal = (int)FTDI_MM232.FT_Write(Handle, (void*)TxPtr, 4, &BytesWritten);

				Marshal.FreeCoTaskMem(TxPtr);
	        
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -4;//Unable to Write Data to Board Check Wires
				}


				IntPtr RxPtr = Marshal.AllocCoTaskMem(100);

				retVal = (int)FTDI_MM232.FT_Read(Handle, (void*)RxPtr, 10, &BytesWritten);
				str = Marshal.PtrToStringAnsi(RxPtr, (int)BytesWritten);

				Marshal.FreeCoTaskMem(RxPtr);
				
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -4; //Invalid data Returned
				}
				
				
				// The length check on str means all ten requested bytes must arrive before the
				// reply is used.
				if (BytesWritten >= 6 && str.Length>=10)
				{
					//test for cmd char
					if (str[0] != '>') //should start with '>'
                    {
                        fail = true;
                    }
                    else if (!Double.TryParse(str.Substring(1), out rv))
                        fail = true;
	
				}
				else
				{
					fail=true;
				}

                if (fail)
					FTDI_MM232.FT_Purge (Handle, FTDI_MM232.FT_PURGE_RX | FTDI_MM232.FT_PURGE_TX);
			}

			
			if(fail==true)
			{
				mut.ReleaseMutex();
				return -4; //bad data returned
			}
			mut.ReleaseMutex();
			return (rv);
		}	

       	
            
		/// <summary>
		/// Returns a 16-bit count, or -4 for an input outside 1-8, an I/O error, or three bad
		/// replies.
		/// </summary>
		public static unsafe int readInputCount(IntPtr Handle, int input)
		{
			mut.WaitOne();
			int retVal;
			uint BytesWritten;
			
			int returnVal=-1;

            bool fail = true;
			int count=3;
			
			string str="";
			string cmdStr="";

			if (input<1 || input>8)
			{
				mut.ReleaseMutex();
				return -4; //bad input message
			}
			
			cmdStr = String.Format("#I"  + nibbleToHexchar((byte)(input)) + "\r");
            while (fail && count > 0)
            {
                fail = false;
				count--;
				IntPtr TxPtr = Marshal.StringToCoTaskMemAnsi(cmdStr);

				retVal = (int)FTDI_MM232.FT_Write(Handle, (void*)TxPtr, 4, &BytesWritten);

				Marshal.FreeCoTaskMem(TxPtr);
	        
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -4; //Unable to Write Data to Board Check Wires
				}


				IntPtr RxPtr = Marshal.AllocCoTaskMem(100);

				retVal = (int)FTDI_MM232.FT_Read(Handle, (void*)RxPtr, 6, &BytesWritten);
				str = Marshal.PtrToStringAnsi(RxPtr, (int)BytesWritten);

				Marshal.FreeCoTaskMem(RxPtr);
				
				if (retVal != 0)
				{
					mut.ReleaseMutex();
					return -4; //Invalid data Returned
				}
				
				
				// Expects '>' followed by four hex digits; the sixth byte read is not examined.
				if (BytesWritten >= 6 && str.Length>=5)
				{
					//test for cmd char
					if (str[0] != '>') //should start with '>'
                    {
                        fail = true;
                    }
                    else
                    {
					    // The four digits are combined most significant first, so the reply
					    // ">01A3" gives 0x01A3, which is 419.
					    returnVal=hexcharToNibble(str[1]);
					    returnVal <<= 4;
					    returnVal |= hexcharToNibble(str[2]);
					    returnVal <<= 4;
					    returnVal |= hexcharToNibble(str[3]);
					    returnVal <<= 4;
					    returnVal |= hexcharToNibble(str[4]);
                    }
				}
				else
				{
                    fail = true;
				}

                if (fail)
					FTDI_MM232.FT_Purge (Handle, FTDI_MM232.FT_PURGE_RX | FTDI_MM232.FT_PURGE_TX);
			}
			
			if(fail==true)
			{
				mut.ReleaseMutex();
				return -4; //Invalid Data Returned
			}
			mut.ReleaseMutex();
			return (returnVal);
		}



		
	    /// <summary>
	    /// Holds the mutex for the whole scan so that it cannot overlap a command, and writes a
	    /// table of matching boards to the console.
	    /// </summary>
	    private static unsafe void listBRATADORTop16dio()
		{
			mut.WaitOne();
			uint NumDevs;
			uint Flags;
			uint ID;
			uint Type;
			uint LocId;
			StringBuilder serialNumberBuffer = new StringBuilder(255);
			IntPtr ftHandleTemp;
			StringBuilder descriptionBuffer = new StringBuilder(255);
			
			FTDI_MM232.FT_ListDevices(&NumDevs, &Flags, FTDI_MM232.FT_LIST_NUMBER_ONLY);
			write("\n\n\nFTDI Devices = " + NumDevs);
			write("");

			// Builds the driver's device info list and updates NumDevs from it; the loop uses this
			// updated count.
			FTDI_MM232.FT_CreateDeviceInfoList(&NumDevs);
			write("Device\t\t\tSerialNumber");
			write("----------------------------------------------------------");
			write("");

			// Clearing before the loop means the list holds only boards found in this scan.
			serialNumbers.Clear();

			for(int i = 0; i < NumDevs; i++)
			{

				FTDI_MM232.FT_GetDeviceInfoDetail((uint)i, &Flags, &Type, &ID, &LocId, serialNumberBuffer, descriptionBuffer, &ftHandleTemp);
				// The match is exact and case-sensitive, so only devices whose description is
				// exactly "TOP16II" are kept.
				if (descriptionBuffer.ToString()=="TOP16II")
				{
					write(descriptionBuffer.ToString()+ "\t\t" + serialNumberBuffer.ToString());
					serialNumbers.Add(serialNumberBuffer.ToString());
				}
			}

			write("\n\n\n");
			mut.ReleaseMutex();
		}
	}
}
