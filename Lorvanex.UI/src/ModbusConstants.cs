using System.Windows;

namespace Lorvanex.UI
{
    /// <summary>
    /// Reply lengths of function 3 reads: 3 header bytes, 4 bytes a register and 2 CRC bytes, so
    /// 1, 13, 16 and 31 registers.
    /// </summary>
    public static class ModbuxReadCmds
    {
        public const int ReadByte9 = 9;
        public const int ReadByte57 = 57;
        public const int ReadByte69 = 69;
        public const int ReadByte129 = 129;
    }

    /// <summary>
    /// Function code of a holding register read.
    /// </summary>
    public static class ModBusCmd_WriteRead
    {
        public const int Read_03 = 3;
    }

    /// <summary>
    /// Function codes used with the Zero Cal Box.
    /// </summary>
    public static class MODBUS_CMDS
    {
        public const int READ = 3;
        public const int WRITE = 16;
    }

    /// <summary>
    /// Reply length of a function 16 write: the 8-byte echo of slave, function, address and count.
    /// </summary>
    public static class COMMCMD
    {
        public const int LEN_08 = 8;
    }

    /// <summary>
    /// Visibility of a combo item or screen part that exists, e.g. the second system.
    /// </summary>
    public static class ComboBoxItemIndexType
    {
        public const Visibility ItemExists = Visibility.Visible;
    }
}

namespace Lorvanex.UI.v2.Utils
{
    /// <summary>
    /// Function codes of the Modbus configuration screen. A single register is written with
    /// function 16 too, because every register is 4 bytes wide and the meter echoes 8 bytes.
    /// </summary>
    public static class ModbusCommand
    {
        public const int ReadHoldingRegisters = 3;
        public const int WriteSingleRegister = 16;
    }

    /// <summary>
    /// Register counts for the port settings: one packed word, or the 9 registers from the
    /// service port word 5060 to the DCS base address 5067 and the words after it.
    /// </summary>
    public static class ScaledFloatType
    {
        public const int dcs_comm = 1;
        public const int dcs_config = 9;
    }
}
