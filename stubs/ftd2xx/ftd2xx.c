/* Stand-in for FTDI's D2XX driver (FTD2XX.dll) and the boards on its bus, for machines that have
   neither. It exports the functions that src/FTDI_MM232.cs imports; it is not FTDI's code.
   The bus is a table of devices, set by FTD2XX_DEVICES ("DESCRIPTION=SERIAL;...") or else the
   default bench below. Every device has an EEPROM and eight bit-bang lines (an undriven line reads
   high). A device described "TOP16II" also runs the I/O board's firmware on its serial line, wired
   as a loop-back: input n reads output n, analog input n reads output n's PWM duty as volts. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef unsigned int DWORD;
typedef unsigned short WORD;
typedef unsigned char UCHAR;
typedef void *FT_HANDLE;

enum { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_INVALID_PARAMETER = 6 };
#define FT_OPEN_BY_SERIAL_NUMBER 1
#define FT_LIST_NUMBER_ONLY 0x80000000u
#define FT_PURGE_RX 1
#define FT_PURGE_TX 2
#define FT_FLAGS_OPENED 1
#define FT_DEVICE_232R 5
#define MAX_DEVICES 16

/* FTDI_MM232.ft_program_data as it marshals: its char fields are one byte each. */
typedef struct
{
    DWORD Signature1, Signature2, Version;
    WORD VendorId, ProductId;
    char *Manufacturer, *ManufacturerId, *Description, *SerialNumber;
    WORD MaxPower, PnP, SelfPowered, RemoteWakeup;
    UCHAR Rev4, IsoIn, IsoOut, PullDownEnable, SerNumEnable, USBVersionEnable;
    WORD USBVersion;
    UCHAR Rev5, IsoInA, IsoInB, IsoOutA, IsoOutB, PullDownEnable5, SerNumEnable5, USBVersionEnable5;
    WORD USBVersion5;
    UCHAR AIsHighCurrent, BIsHighCurrent, IFAIsFifo, IFAIsFifoTar, IFAIsFastSer, AIsVCP;
    UCHAR IFBIsFifo, IFBIsFifoTar, IFBIsFastSer, BIsVCP;
    UCHAR UseExtOsc, HighDriveIOs, EndpointSize, PullDownEnableR, SerNumEnableR;
    UCHAR InvertTXD, InvertRXD, InvertRTS, InvertCTS, InvertDTR, InvertDSR, InvertDCD, InvertRI;
    UCHAR Cbus0, Cbus1, Cbus2, Cbus3, Cbus4, RIsVCP;
} FT_PROGRAM_DATA;

typedef struct
{
    char description[64], serialNumber[64];          // as enumerated on the bus
    FT_PROGRAM_DATA ee;                               // EEPROM; its strings are the four below
    char manufacturer[64], manufacturerId[64], eeDescription[64], eeSerialNumber[64];
    int open, ioBoard;
    UCHAR bitMode, direction, latch;                 // bit-bang: on, output lines, latched byte
    char command[32], reply[256];                    // I/O board: command received, reply waiting
    int commandLength, replyLength;
    UCHAR outputs, pwm[8];
    WORD counts[8];
} Device;

static Device bench[MAX_DEVICES];
static int deviceCount = -1, listedCount;

// (Re-)enumerates a device under its EEPROM's names, with its lines as at power-up.
static void enumerate(Device *d)
{
    strcpy(d->description, d->eeDescription);
    strcpy(d->serialNumber, d->eeSerialNumber);
    d->bitMode = d->direction = 0;
    d->latch = 0xFF;
    d->commandLength = d->replyLength = 0;
}

static void addDevice(const char *description, const char *serialNumber)
{
    Device *d;
    if (deviceCount >= MAX_DEVICES)
        return;
    d = &bench[deviceCount++];
    snprintf(d->eeDescription, sizeof d->eeDescription, "%s", description);
    snprintf(d->eeSerialNumber, sizeof d->eeSerialNumber, "%s", serialNumber);
    strcpy(d->manufacturer, "FTDI");
    strcpy(d->manufacturerId, "FT");
    d->ee.Signature2 = 0xFFFFFFFF;
    d->ee.Version = 2;
    d->ee.VendorId = 0x0403;
    d->ee.ProductId = 0x6001;
    d->ee.MaxPower = 90;
    d->ee.PnP = 1;
    d->ee.USBVersion = d->ee.USBVersion5 = 0x0200;
    d->ee.SerNumEnableR = 1;
    d->ee.EndpointSize = 64;
    d->ioBoard = strcmp(description, "TOP16II") == 0;
    enumerate(d);
}

static void initBench(void)
{
    const char *list = getenv("FTD2XX_DEVICES");
    char *copy, *entry, *serialNumber;
    if (deviceCount >= 0)
        return;
    deviceCount = 0;
    if (list == NULL)
    {
        addDevice("BRATADOR USB RELAY", "BR000001");
        addDevice("BRATADOR USB RELAY", "BR000002");
        addDevice("TOP16II", "IO000001");
        addDevice("FT232R USB UART", "A600XYZ1");
        return;
    }
    copy = strdup(list);
    for (entry = strtok(copy, ";"); entry != NULL; entry = strtok(NULL, ";"))
    {
        serialNumber = strchr(entry, '=');
        if (serialNumber == NULL)
            continue;
        *serialNumber++ = '\0';
        addDevice(entry, serialNumber);
    }
    free(copy);
}

static FT_HANDLE handleOf(Device *d)
{
    return (FT_HANDLE)(intptr_t)(d - bench + 1);
}

// The open device behind a handle, or NULL.
static Device *deviceOf(FT_HANDLE handle)
{
    intptr_t i = (intptr_t)handle - 1;
    initBench();
    return i >= 0 && i < deviceCount && bench[i].open ? &bench[i] : NULL;
}

static UCHAR lineLevels(Device *d)
{
    return (UCHAR)((d->latch & d->direction) | ~d->direction);
}

static int hexDigit(char c)
{
    if (c >= '0' && c <= '9')
        return c - '0';
    if (c >= 'A' && c <= 'F')
        return c - 'A' + 10;
    return -1;
}

// Queues '>', the answer and CR for the host to read.
static void reply(Device *d, const char *answer)
{
    int n = (int)strlen(answer);
    if (d->replyLength + n + 2 > (int)sizeof d->reply)
        return;
    d->reply[d->replyLength++] = '>';
    memcpy(d->reply + d->replyLength, answer, n);
    d->replyLength += n;
    d->reply[d->replyLength++] = '\r';
}

static void setOutputs(Device *d, UCHAR mask, int on)
{
    UCHAR before = d->outputs;
    int i;
    d->outputs = on ? before | mask : before & ~mask;
    for (i = 0; i < 8; i++)
        if (!(before >> i & 1) && (d->outputs >> i & 1))
            d->counts[i]++;
}

// Runs one command of the I/O board's firmware; an unknown or malformed one gets no reply.
// Answers: the outputs as three decimal digits, an input's 0 or 1, the PWM duty as two hex digits,
// an analog input's volts as eight characters, a counter as four hex digits.
static void runCommand(Device *d, const char *c, int length)
{
    char answer[16];
    int n = length == 3 ? c[2] - '0' : 0, output = hexDigit(c[2]);
    int high = length == 5 ? hexDigit(c[3]) : -1, low = length == 5 ? hexDigit(c[4]) : -1;
    if (length < 3 || c[0] != '#')
        return;
    if (high >= 0 && low >= 0 && (!memcmp(c + 1, "FF", 2) || !memcmp(c + 1, "00", 2)))
    {
        setOutputs(d, (UCHAR)(high << 4 | low), c[1] == 'F');
        snprintf(answer, sizeof answer, "%03u", d->outputs);
    }
    else if (length == 3 && c[1] == 'x' && c[2] >= 1 && c[2] <= 8)
        snprintf(answer, sizeof answer, "%d", d->outputs >> (c[2] - 1) & 1);
    else if (high >= 0 && low >= 0 && c[1] == 'p' && output >= 1 && output <= 8)
    {
        d->pwm[output - 1] = (UCHAR)(high << 4 | low);
        snprintf(answer, sizeof answer, "%02X", d->pwm[output - 1]);
    }
    else if (c[1] == 'z' && n >= 1 && n <= 8)
        snprintf(answer, sizeof answer, "%8.6f", d->pwm[n - 1] * 5.0 / 255);
    else if (c[1] == 'I' && n >= 1 && n <= 8)
        snprintf(answer, sizeof answer, "%04X", d->counts[n - 1]);
    else
        return;
    reply(d, answer);
}

// A byte on the I/O board's serial line; CR ends a command.
static void receive(Device *d, char c)
{
    if (c == '\r')
    {
        runCommand(d, d->command, d->commandLength);
        d->commandLength = 0;
    }
    else if (d->commandLength < (int)sizeof d->command)
        d->command[d->commandLength++] = c;
}

DWORD FT_ListDevices(void *pvArg1, void *pvArg2, DWORD dwFlags)
{
    (void)pvArg2;
    initBench();
    if (dwFlags != FT_LIST_NUMBER_ONLY)
        return FT_INVALID_PARAMETER;
    *(DWORD *)pvArg1 = (DWORD)deviceCount;
    return FT_OK;
}

DWORD FT_CreateDeviceInfoList(DWORD *lpdwNumDevs)
{
    initBench();
    *lpdwNumDevs = (DWORD)(listedCount = deviceCount);
    return FT_OK;
}

DWORD FT_GetDeviceInfoDetail(DWORD dwIndex, DWORD *lpdwFlags, DWORD *lpdwType, DWORD *lpdwID,
    DWORD *lpdwLocId, char *pcSerialNumber, char *pcDescription, FT_HANDLE *ftHandle)
{
    Device *d;
    if (dwIndex >= (DWORD)listedCount)
        return FT_INVALID_PARAMETER;
    d = &bench[dwIndex];
    *lpdwFlags = d->open ? FT_FLAGS_OPENED : 0;
    *lpdwType = FT_DEVICE_232R;
    *lpdwID = (DWORD)d->ee.VendorId << 16 | d->ee.ProductId;
    *lpdwLocId = dwIndex + 1;
    strcpy(pcSerialNumber, d->serialNumber);
    strcpy(pcDescription, d->description);
    *ftHandle = d->open ? handleOf(d) : NULL;
    return FT_OK;
}

DWORD FT_OpenEx(char *pvArg1, DWORD dwFlags, FT_HANDLE *ftHandle)
{
    int i;
    initBench();
    if (dwFlags != FT_OPEN_BY_SERIAL_NUMBER)
        return FT_INVALID_PARAMETER;
    for (i = 0; i < deviceCount; i++)
        if (strcmp(bench[i].serialNumber, pvArg1) == 0)
        {
            bench[i].open = 1;
            *ftHandle = handleOf(&bench[i]);
            return FT_OK;
        }
    return FT_DEVICE_NOT_FOUND;
}

DWORD FT_Close(FT_HANDLE ftHandle)
{
    Device *d = deviceOf(ftHandle);
    if (d == NULL)
        return FT_INVALID_HANDLE;
    d->open = 0;
    return FT_OK;
}

// Mode 1 is asynchronous bit-bang with the lines in ucMask as outputs; mode 0 leaves it.
DWORD FT_SetBitMode(FT_HANDLE ftHandle, UCHAR ucMask, UCHAR ucMode)
{
    Device *d = deviceOf(ftHandle);
    if (d == NULL)
        return FT_INVALID_HANDLE;
    if (ucMode > 1)
        return FT_INVALID_PARAMETER;
    d->bitMode = ucMode;
    d->direction = ucMode ? ucMask : 0;
    return FT_OK;
}

DWORD FT_GetBitMode(FT_HANDLE ftHandle, UCHAR *ucMode)
{
    Device *d = deviceOf(ftHandle);
    if (d == NULL)
        return FT_INVALID_HANDLE;
    *ucMode = lineLevels(d);
    return FT_OK;
}

// In bit-bang each byte is latched onto the output lines; otherwise it goes down the serial line.
DWORD FT_Write(FT_HANDLE ftHandle, void *lpBuffer, DWORD dwBytesToWrite, DWORD *lpdwBytesWritten)
{
    Device *d = deviceOf(ftHandle);
    const char *bytes = lpBuffer;
    DWORD i;
    if (d == NULL)
        return FT_INVALID_HANDLE;
    for (i = 0; i < dwBytesToWrite; i++)
        if (d->bitMode)
            d->latch = (UCHAR)bytes[i];
        else if (d->ioBoard)
            receive(d, bytes[i]);
    *lpdwBytesWritten = dwBytesToWrite;
    return FT_OK;
}

// In bit-bang every byte read is the lines' levels; otherwise what waits on the serial line.
DWORD FT_Read(FT_HANDLE ftHandle, void *buffer, DWORD bytesToRead, DWORD *bytesRead)
{
    Device *d = deviceOf(ftHandle);
    DWORD n = bytesToRead;
    if (d == NULL)
        return FT_INVALID_HANDLE;
    if (d->bitMode)
        memset(buffer, lineLevels(d), n);
    else
    {
        if (n > (DWORD)d->replyLength)
            n = (DWORD)d->replyLength;
        memcpy(buffer, d->reply, n);
        memmove(d->reply, d->reply + n, d->replyLength - n);
        d->replyLength -= n;
    }
    *bytesRead = n;
    return FT_OK;
}

DWORD FT_Purge(FT_HANDLE ftHandle, DWORD dwMask)
{
    Device *d = deviceOf(ftHandle);
    if (d == NULL)
        return FT_INVALID_HANDLE;
    if (dwMask & FT_PURGE_RX)
        d->replyLength = 0;
    if (dwMask & FT_PURGE_TX)
        d->commandLength = 0;
    return FT_OK;
}

// Fills the struct's fields but its four string pointers, and the four strings, from the EEPROM.
DWORD FT_EE_ReadEx(FT_HANDLE ftHandle, void *pData, char *Manufacturer, char *ManufacturerId,
    char *Description, char *SerialNumber)
{
    Device *d = deviceOf(ftHandle);
    FT_PROGRAM_DATA *data = pData, caller;
    if (d == NULL)
        return FT_INVALID_HANDLE;
    caller = *data;
    *data = d->ee;
    data->Manufacturer = caller.Manufacturer;
    data->ManufacturerId = caller.ManufacturerId;
    data->Description = caller.Description;
    data->SerialNumber = caller.SerialNumber;
    strcpy(Manufacturer, d->manufacturer);
    strcpy(ManufacturerId, d->manufacturerId);
    strcpy(Description, d->eeDescription);
    strcpy(SerialNumber, d->eeSerialNumber);
    return FT_OK;
}

// Stores what it is handed; the bus sees it after FT_CyclePort.
DWORD FT_EE_ProgramEx(FT_HANDLE ftHandle, void *pData, char *Manufacturer, char *ManufacturerId,
    char *Description, char *SerialNumber)
{
    Device *d = deviceOf(ftHandle);
    if (d == NULL)
        return FT_INVALID_HANDLE;
    d->ee = *(FT_PROGRAM_DATA *)pData;
    d->ee.Manufacturer = d->ee.ManufacturerId = d->ee.Description = d->ee.SerialNumber = NULL;
    snprintf(d->manufacturer, sizeof d->manufacturer, "%s", Manufacturer);
    snprintf(d->manufacturerId, sizeof d->manufacturerId, "%s", ManufacturerId);
    snprintf(d->eeDescription, sizeof d->eeDescription, "%s", Description);
    snprintf(d->eeSerialNumber, sizeof d->eeSerialNumber, "%s", SerialNumber);
    return FT_OK;
}

DWORD FT_CyclePort(FT_HANDLE ftHandle)
{
    Device *d = deviceOf(ftHandle);
    if (d == NULL)
        return FT_INVALID_HANDLE;
    enumerate(d);
    return FT_OK;
}

// The serial line's settings: accepted on an open handle, with nothing to set on this bench.
static DWORD settle(FT_HANDLE ftHandle)
{
    return deviceOf(ftHandle) == NULL ? FT_INVALID_HANDLE : FT_OK;
}

DWORD FT_SetFlowControl(FT_HANDLE ftHandle, WORD usFlowControl, UCHAR uXon, UCHAR uXoff)
{
    (void)usFlowControl, (void)uXon, (void)uXoff;
    return settle(ftHandle);
}

DWORD FT_SetDataCharacteristics(FT_HANDLE ftHandle, UCHAR WordLength, UCHAR uStopBits, UCHAR uParity)
{
    (void)WordLength, (void)uStopBits, (void)uParity;
    return settle(ftHandle);
}

DWORD FT_SetBaudRate(FT_HANDLE ftHandle, DWORD dwBaudRate)
{
    (void)dwBaudRate;
    return settle(ftHandle);
}

DWORD FT_SetTimeouts(FT_HANDLE ftHandle, DWORD dwReadTimeout, DWORD dwWriteTimeout)
{
    (void)dwReadTimeout, (void)dwWriteTimeout;
    return settle(ftHandle);
}
