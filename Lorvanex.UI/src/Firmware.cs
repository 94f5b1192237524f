/*
 * Maps each firmware enum value to a minimum version number and tells whether a given DSP version
 * reaches it.
 */
namespace Lorvanex.UI
{
    public static class Firmware
    {
        public enum FirmwareVersion
        {
            v0_56,
            v1_01
        }

        public static bool AllowedByFirmware(FirmwareVersion firmware, float dspVersion)
        {
            // A value the switch does not match keeps 0, so any non-negative dspVersion passes;
            // with v1_01 a dspVersion of 1.0 gives false.
            float firmwareVersion = 0;
            switch(firmware)
            {
                case FirmwareVersion.v0_56:firmwareVersion = 0.56f; break;
                case FirmwareVersion.v1_01: firmwareVersion = 1.01f;break;
            }

            return ( dspVersion >= firmwareVersion );
        }

    }
}
