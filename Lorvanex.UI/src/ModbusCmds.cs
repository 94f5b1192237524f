/*
 * Maps named model fields to Modbus register addresses and turns raw register bytes into display
 * strings. One constructor fills ModbusCmd with the meter's name-to-address table. The other,
 * given "calbox", fills it with a separate table in the 6000 and 7000 ranges. ExistingAddresses
 * expands a start address and a count into a run of consecutive addresses. ReadRegisterValue
 * decodes the bytes returned for one address, choosing the decoding by looking that address up in
 * ModbusRegistersTypes and reading a fixed number of bytes from the given offset in the response
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Lorvanex.UI
{
    //This class contains mapping between Modbus commands and Model Addresses and data types
    public class ModbusCmds
    {
        /// <summary>
        /// Key is the field or control name and value is its register address. Keys are
        /// case-sensitive, so callers must use each name exactly as spelled in the table.
        /// </summary>
        public Dictionary<string, Int32> ModbusCmd;
        /// <summary>
        /// Address-to-type-name table used by ReadRegisterValue. The recognised names are UINT16,
        /// UINT32, FLOAT32, FLOAT64, INDIRECT, STRING and FGM160. Any other name falls to the
        /// default case, and an address missing from the table is treated as FGM160.
        /// </summary>
        private Dictionary<int,string> ModbusRegistersTypes;

        /// <summary>
        /// Second-stream entries sit at addresses that mirror the first stream's 1000-range and
        /// 10000-range ones, with 2000-range and 20000-range values under names ending in 2. For
        /// example, tbViscosity is at 10026 and tbViscosity2 is at 20026, and tbtemperature is at
        /// 1031 and tbtemperature2 is at 2031.
        /// </summary>
        public ModbusCmds(DeviceModel meterType)
        {
            // The collection initializer calls Add for each pair, so a repeated name would throw
            // ArgumentException when the object is constructed. Different names may share an
            // address: cbpulse1mode, cbpulse2mode and cbxoutputenable are all at 5050, and
            // iAverageSize and iCoarse_Rx_Location_Up are both at 10234. Inverting this map into
            // address-to-name is therefore not one-to-one.
            ModbusCmd = new Dictionary<string, int>
            {

                {"tbStdVolumeFlow",1008},
                {"tbActVolumeFlow", 1009},
                { "tbMassFlow", 1010},
                {"tbflowvelcomp", 1011 },
                {"tbflowvelwithThreshold", 1012},
                {"tbflowveluncomp", 1013 },
                {"tbsoundvel", 1020},
                {"tbdensity", 1021},
                {"tbmolecularweight", 1022},
                { "toggleAlarm", 1023 },
                {"tbpressure", 1030},
                {  "tbtemperature", 1031},
                {"tbHartPt1", 1032 },
                { "tbHartPt2", 1033 },
                {"tbHartTt1", 1034},
                { "tbHartTt2", 1035},
                {"tbHartStatus", 1036},
                {"tbStandardVolumeTotalizer",1040},
                {"iAcc24hStdVol_0", 1050 },
                {"iAcc24hStdVol_6", 1074 },
                { "cbVelocityUnit", 1100},
                { "cbVolumeUnit", 1101},
                { "cbVolumeFlow", 1102},
                {"cbMassUnit", 1103},
                { "cbMassFlow", 1104},
                {  "cbPressureUnit", 1105},
                {"cbTemperatureUnit", 1106},
                {"tbtofup", 1110},
                {"tbtofdn", 1111},
                {"tbacceptedtofupdn", 1113},
                {"tbacceptedtofup", 1114},
                { "tbacceptedtofdn", 1115},
                {"tbtxamplup", 1116},
                {"tbtxampldn", 1117},
                { "tbrxamplup", 1118},
                { "tbrxampldn", 1119},
                { "tbcorrlevelup", 1120},
                {  "tbcorrleveldn", 1121},
                {"iIntTemp", 1125 },
                { "tbedmmolfracC1", 1140},
                { "tbedmmolfracC2",1141},
                { "tbedmmolfracC3",1142},
                { "tbedmmolfracC4", 1143},
                {"tbedmmolfracC5", 1144},
                { "tbedmmolfracC6", 1145},
                {"tbedmmolfracN2", 1146},
                { "tbedmmolfracCO2",1147},
                {"tbInstrumentDateTime",1150},
                {"tbflowveluncomp2", 2013 },
                {"tbacceptedtofupdn2", 2113 },
                { "tbSerial",3001},
                {"tbSerialNo",3002},
                { "iVersionAppCode_DSP",3003},
                { "iSystemConfiguration",3005},
                { "cbanalogout1value",3006},
                { "cbanalogout2value",3007},
                { "cbanalogout3value",3008},
                { "cbanalogout4value",3009},
                { "cbanalogout5value",3010},
                { "cbanalogout6value",3011},
                { "tbanalogout1range20ma",3012},
                {"tbanalogout1range4ma",3013},
                { "tbanalogout2range20ma",3014},
                {"tbanalogout2range4ma",3015},
                {"tbanalogout3range20ma",3016},
                {"tbanalogout3range4ma",3017},
                {"tbanalogout4range20ma",3018},
                {"tbanalogout4range4ma",3019},
                {"tbanalogout5range20ma",3020},
                {"tbanalogout5range4ma",3021},
                {"tbanalogout6range20ma",3022},
                {"tbanalogout6range4ma",3023},
                {"tbanalogout1testvalue",3024},
                {"tbanalogout2testvalue",3025},
                {"tbanalogout3testvalue",3026},
                {"tbanalogout4testvalue",3027},
                {"tbanalogout5testvalue",3028},
                {"tbanalogout6testvalue",3029},
                {"iFactoryConfig",3032},
                {"UartPrintoutSelected",3034},
                {"cbpulse1variable",3047},
                {"cbpulse2variable",3048},
                {"tbpulse1rangeoffset",3052},
                {"tbpulse1rangescale",3053},
                {"tbpulse2rangeoffset",3054},
                { "tbpulse2rangescale",3055},
                { "tbpulse1testvalue",3059},
                { "tbpulse2testvalue",3060},
                { "iTestMode",3069},
                { "iCL_Prs1", 4028 },
                {  "iCL_Tmp1", 4029 },
                { "tbPressureInputOffset",4058},
                {"tbPressureInputScale",4059},
                { "tbTemperatureInputOffset",4060},
                {"tbTemperatureInputScale",4061},
                {"CLInputEnable",4070},
                {"cbHARTconfig",4071},
                {"cbPressureInputType",4075},
                {"cbTemperatureInputType",4076},
                {"tbPressureInputMinimumRange",4080},
                {"tbPressureInputMaximumRange",4081},
                {"tbTemperatureInputMinimumRange",4082},
                {"tbTemperatureInputMaximumRange",4083},
                {"iVersionAppCode_PT",4097},
                {"tbanalogouto1offset",5020},
                {"tbanalogouto1scale",5021},
                {"tbanalogouto2offset",5022},
                {"tbanalogouto2scale",5023},
                {"tbanalogouto3offset",5024},
                {"tbanalogouto3scale",5025},
                {"tbanalogouto4offset",5026},
                {"tbanalogouto4scale",5027},
                {"tbanalogouto5offset",5028},
                {"tbanalogouto5scale",5029},
                {"tbanalogouto6offset",5030},
                {"tbanalogouto6scale",5031},
                {"tbfrequency1offset",5040},
                {"tbfrequency1scale",5041},
                { "tbfrequency2offset",5042},
                {"tbfrequency2scale",5043},
                {"cbpulse1mode",5050},
                {"cbpulse2mode",5050 },
                {"cbxoutputenable",5050},
                {"PulseSettings",5051},
                {"tbpulsewidthactive",5052 },
                {"tbpulsewidthpassive", 5053},
                {  "tbServicePortSlaveAddress",5060},
                {"ServicePortModbusFrame",5062},
                { "tbDCSportconfig",5063},
                { "cbBaudRate",5065},
                { "cbParity",5066},
                {"cbBaseAddress",5067},
                {"tbHARTpollingaddress",5072},
                {"cbHARTvariable1",5077},
                {"cbHARTvariable2",5078},
                {"cbHARTvariable3",5079},
                {"cbHARTvariable4",5080},
                {"iVersionAppCode_IO",5097},
                {"tbTagNumber",10000},
                { "tbCompany", 10005},
                {"tbInstallation",10010},
                { "tbDescription", 10018},
                {"tbPipeInternalDiameter",10023},
                { "tbMeasuredTransducerDistance",10024},
                {"tbUltrasonicPathAngle",10025},
                {"tbViscosity",10026},
                {"cbSignalConfig",10029},
                {"tbCWLimitUp",10030},
                {"tbCWLimitDown",10031},
                {"cbuschirppattern",10032},
                {"tbChirpLimit1",10033},
                {"tbChirpLimit2",10034},
                {"tbuscenterfreq",10035},
                {"tbuschirpbandwidth",10036},
                {"cbuschirpsweepdirection",10037},
                {"tbuschirpamplitude",10038},
                {"tbuschirpcurvature",10039},
                {"tbuschirpburstwidth",10040},
                {"tbusCWburstwidth",10041},
                {"tbusCWfrequency",10042},
                {"tbusCWamplitude",10043},
                { "rbgcautomatic",10044},
                {"tbgccwupstream",10045},
                { "tbgccwdownstream",10046},
                {"tbgcchirpupstream",10047},
                { "tbgcchirpdownstream",10048},
                { "tbusminpingrate",10049},
                { "tbussignalprocrawdata",10050},
                {"tbussignalprocprocdata",10051},
                { "tbussignalproctof",10052},
                { "tbusnoofperusedforphasedet",10053},
                { "iK_FactorFormula",10057},
                {"tbuschirpsamplerate",10058},
                {"tbusCWsamplerate",10059},
                { "tbalarmsfvmax",10060},
                {  "tbalarmsfvmin",10061},
                {"tbalarmssvmax",10062},
                {"tbalarmssvmin",10063},
                {  "tbalarmsfvmaxchange",10064},
                {"tbalarmssvmaxchange",10065},
                {"iCutOffVelocity",10067},
                { "tbalarmspressmax",10068},
                {"tbalarmspressmin",10069},
                {  "tbalarmstempmax",10070},
                {"tbalarmstempmin",10071},
                {"cbTransducerType",10072},
                {  "tbutserialupstreamtrans",10073},
                {"tbutserialdownstreamtrans",10074},
                {"tbInstallationDate",10075},
                { "tbutchirpdelayup",10076},
                { "tbutchirpdelaydown",10077},
                { "tbutcwdelayup",10078},
                {"tbutcwdelaydown",10079},
                { "tbStdTemperature",10082},
                { "tbStdPressure",10083},
                {"tbmwcfirstrangea",10084},
                {"iAcc24hLogHour",10087},
                {"tbchirpmeasup",10088},
                { "tbchirpmeasdn",10089},
                {"tbCWmeasup",10090},
                {"tbCWmeasdn",10091},
                { "tbCCpressure",10092},
                { "tbCCtemperature",10093},
                {"cbxCCenabled",10094},
                {"cbTrigSignal",10095},
                { "cbuschirppreproc",10098},
                { "iDCS_TempInputEnable",10099},
                {"iDCS_PressInputEnable",10100},
                {"cbxedmenabled",10107},
                {"tbedmpurgelimitup",10108},
                {"tbedmpurgelimitdown",10109},
                {"tbusupdaterate",10110},
                { "tbTheoreticalTransducerDistance",10116},
                {"iFlowVelScaleFactor",10117},
                {"tbCWphaseup",10126},
                {"tbCWphasedn",10127},
                {"tbchirptofup",10128},
                { "tbchirptofdn",10129},
                {"tbnoofCWperup",10130},
                {"tbnoofCWperdn",10131},
                {"iReynoldsNo",10148},
                { "iFlowProfileFactor",10149},
                {"tbTemperatureFallbackValue",10161},
                {"tbPressureFallbackValue",10163},
                {"tbmwcfirstrangeb",10166},
                {"cbAGCStatus",10177},
                { "tbagcnoofsamples",10178},
                {"tbagcmaxchirp",10180},
                {"tbagclowlimit",10181},
                { "iVelAve",10190},
                {"cbxmultirangeset",10191},
                {"tbmwcsecondrangea",10192},
                {"tbmwcsecondrangeb",10193},
                { "tbmwcthirdrangea",10194},
                {"tbvrstartvelv0",10196},
                {"tbvrfirstrangev1",10197},
                {"tbvrsecondrangev2",10198},
                {"tbvrendingvelvend",10199},
                {"cbResolution",10202},
                { "tbQoSAlarm",10203},
                {"tbQoSWarning",10204},
                {"tbQoSValue",10205},
                { "tb10211averaging",10211},
                { "tbChordSetting",10212},
                {"iRxEstimateCalibrationUp",10242},
                {"iRxEstimateCalibrationDn",10245},
                {"iRxEstMAVLength",10217},
                {"iAverageSize",10234},  {"iLinearRegressionSize",10235},{"iDelta",10236},
                {"iFreqA_Up_Phase_calib",10240},
                {"iFreqB_Up_Phase_calib",10241},
                {"iFreqA_Dn_Phase_calib",10243},
                {"iFreqB_Dn_Phase_calib",10244},

                {"iCoarse_Rx_Location_Up",10234},
                {"iCoarse_Rx_Location_Dn",10235},
                {"iFreqA_Up_Phase",10244},
                {"iFreqB_Up_Phase",10245},
                {"iFreqA_Dn_Phase",10246},
                {"iFreqB_Dn_Phase",10247},

                {"iD_UP_CH_Xdcr",10255},
                {"iD_DN_CH_Xdcr",10256},
                {"iD_UP_CW_Xdcr",10257},
                {"iD_DN_CW_Xdcr",10258},
                /*------------------Stream2---------------------------*/
                {"toggleAlarm2", 2023 },
                {"tbtemperature2", 2031},
                {"tbPipeInternalDiameter2",20023},
                { "tbMeasuredTransducerDistance2",20024},
                {"tbUltrasonicPathAngle2",20025},
                {"tbViscosity2",20026},
                {"cbSignalConfig2",20029},
                {"tbCWLimitUp2",20030},
                {"tbCWLimitDown2",20031},
                {"cbuschirppattern2",20032},
                {"tbChirpLimit12",20033},
                {"tbChirpLimit22",20034},
                {"tbuscenterfreq2",20035},
                {"tbuschirpbandwidth2",20036},
                {"cbuschirpsweepdirection2",20037},
                {"tbuschirpamplitude2",20038},
                {"tbuschirpburstwidth2",20040},
                {"tbusCWburstwidth2",20041},
                {"tbusCWfrequency2",20042},
                {"tbusCWamplitude2",20043},
                { "rbgcautomatic2",20044},
                {"tbgccwupstream2",20045},
                { "tbgccwdownstream2",20046},
                {"tbgcchirpupstream2",20047},
                { "tbgcchirpdownstream2",20048},
                { "tbusminpingrate2",20049},
                { "tbussignalprocrawdata2",20050},
                {"tbussignalprocprocdata2",20051},
                { "tbussignalproctof2",20052},
                { "tbusnoofperusedforphasedet2",20053},
                {"tbuschirpsamplerate2",20058},
                {"tbusCWsamplerate2",20059},
                { "tbalarmsfvmax2",20060},
                {  "tbalarmsfvmin2",20061},
                {"tbalarmssvmax2",20062},
                {"tbalarmssvmin2",20063},
                {  "tbalarmsfvmaxchange2",20064},
                {"tbalarmssvmaxchange2",20065},
                {"iCutOffVelocity2",20067},
                { "tbalarmspressmax2",20068},
                {"tbalarmspressmin2",20069},
                {  "tbalarmstempmax2",20070},
                {"tbalarmstempmin2",20071},
                {"cbTransducerType2",20072},
                {  "tbutserialupstreamtrans2",20073},
                {"tbutserialdownstreamtrans2",20074},
                {"tbInstallationDate2",20075},
                { "tbutchirpdelayup2",20076},
                { "tbutchirpdelaydown2",20077},
                { "tbutcwdelayup2",20078},
                {"tbutcwdelaydown2",20079},
                { "tbStdTemperature2",20082},
                { "tbStdPressure2",20083},
                {"iAcc24hLogHour2",20087},
                { "tbchirpmeasup2",20088},
                { "tbchirpmeasdn2",20089},
                {"tbCWmeasup2",20090},
                {"tbCWmeasdn2",20091},
                { "tbCCpressure2",20092},
                { "tbCCtemperature2",20093},
                {"cbxCCenabled2",20094},
                { "cbuschirppreproc2",20098},
                {"cbxedmenabled2",20107},
                {"tbusupdaterate2",20110},
                { "tbTheoreticalTransducerDistance2",20116},
                {"iReynoldsNo2",20148},
                {"tbPressureFallbackValue2",20163},
                {"tbmwcfirstrangeb2",20166},
                {"cbAGCStatus2",20177},
                { "tbagcnoofsamples2",20178},
                {"tbagcmaxchirp2",20180},
                {"tbagclowlimit2",20181},
                { "iVelAve2",20190},
                {"cbResolution2",20202},
                { "tbQoSAlarm2",20203},
                {"tbQoSWarning2",20204},
                { "tb10211averaging2",20211},
                { "tbChordSetting2",20212},

            };
        }
        //This constructor is called when opening Calibration Box terminals
        public ModbusCmds(string calbox)
        {
            // The string comparison is ordinal and case-sensitive. Any other argument, including
            // "Calbox" or null, leaves ModbusCmd null, and lookups on it will then throw.
            if(calbox == "calbox")
            {
                // Addresses run without gaps from 6000 to 6031 and from 7000 to 7036. A start
                // address and a count inside either block therefore name only mapped registers.
                // Mixed-case keys such as imonth and IRTC_month must be used exactly as written.
                ModbusCmd = new Dictionary<string, Int32>()
          {
             { "iYear", 6000},
                 { "imonth", 6001 },
             { "iDay", 6002 },
                 { "iHour", 6003 },
                 { "iMinute", 6004 },
                 { "iSecond", 6005 },

                 { "iFlowVel", 6006},
                 { "iFlowVelRaw", 6007 },
                 { "iSoundVel", 6008 },
                 { "iAlarms", 6009 },
                 { "iPressure", 6010 },
                 { "iTemperature", 6011 },
                 { "iRelHum", 6012 },
                 { "iTofUpAve", 6013 },
                 { "iTofDnAve", 6014 },
                 { "iTofUpCw", 6015 },
                 { "iTofDnCw", 6016 },
                 { "iD_UP_CH_EC", 6017 },
                 { "iD_DN_CH_EC", 6018 },
                 { "iD_UP_CW_EC", 6019 },
                 { "iD_DN_CW_EC", 6020 },
                 { "iD_UP_CH_Xdcr", 6021 },
                 { "iD_DN_CH_Xdcr", 6022 },
                 { "iD_UP_CW_Xdcr", 6023 },
                 { "iD_DN_CW_Xdcr", 6024 },
                 { "iTof_Th", 6025 },
                 { "iVos_TH", 6026 },
                 { "iCH_Status", 6027 },
                 { "iCW_Status", 6028 },
                 { "iTest_Status", 6029 },
                 { "iFw_Sig_Ver", 6030 },
                 { "iFw_Ctlr_Ver", 6031 },
                 { "iRTC_Year", 7000 },
                 { "IRTC_month", 7001 },
                 { "iRTC_Day", 7002 },
                 { "iRTC_Hour", 7003 },
                 { "iRTC_Minute", 7004 },
                 { "iRTC_Second", 7005 },
                 { "iID_HI", 7006 },
                 { "iID_LO", 7007 },
                 { "iStatusWarningMask", 7008 },
                 { "iStatusAlarmMask", 7009 },
                 { "iTransDistanceB90", 7010 },
                 { "iTransDistanceTFS", 7011 },
                 { "iSignalConfig", 7012 },
                 { "iChirp_f0", 7013 },
                 { "iChirp_BW", 7014 },
                 { "iChirp_dir", 7015 },
                 { "iChirp_Ampl", 7016 },
                 { "iChirp_T", 7017 },
                 { "iCW_T", 7018 },
                 { "iCW_f0", 7019 },
                 { "iCW_Ampl", 7020 },
                 { "iTransType", 7021 },
                 { "iVelocityUnit", 7022 },
                 { "iPressUnit", 7023 },
                 { "iTempUnit", 7024 },
                 { "iTest_Num", 7025 },
                 { "iTof_Min_Alarm", 7026 },
                 { "iTof_Max_Alarm", 7027 },
                 { "iSVel_min", 7028 },
                 { "iSVel_max", 7029 },
                 { "iTemp_min", 7030 },
                 { "iTemp_max", 7031 },
                 { "iRelHum_min", 7032 },
                 { "iRelHum_max", 7033 },
                 { "iPress_min", 7034 },
                 { "iPress_max", 7035 },
                 { "iPassword", 7036 },
            };
            }
        }

        //returns a valid addresses of required registers to be read in Interactive Monitoring
        public void ExistingAddresses(int index, int numberOfRegistersToRead, out int[] validAddresses)
        {
            // The array length is the requested count. Zero yields an empty array, and a negative
            // count makes the array creation throw OverflowException before anything is filled.
            validAddresses = new int[numberOfRegistersToRead];
            int j = 0;
            // The loop runs on j, the output slot, while i carries the address alongside it.
            // Addresses are not checked against ModbusCmd. For example, index 1012 with count 3
            // gives 1012, 1013 and 1014, even though no name maps to 1014.
            for(int i=index;j< validAddresses.Length; j++,i++)
            {
                validAddresses[j] = i;
            }
        }

        //This method returns register value based on returned raw value from a specific address
        public string ReadRegisterValue(int address, byte[] arr, int index)
        {
            // Selected by address from ModbusRegistersTypes, this decides both how many bytes are
            // taken from arr and how they are ordered.
            string type;
            try
            {
                // The dictionary indexer throws for an address it does not hold. That case is
                // caught below instead of being checked first.
                type = ModbusRegistersTypes[address];              
            }
            catch (Exception ex)
            {
                // Any failure of the lookup, such as a missing address, makes the value decode as
                // a four-byte float in the byte order the buffer already has.
                type="FGM160";
            }
            

            // Holds a copy of the register bytes arranged in the order BitConverter expects. Only
            // arr is read, so the caller's buffer is never reordered. Each case needs arr to hold
            // at least index plus its width in bytes, or an IndexOutOfRangeException escapes,
            // because the try block covers only the type lookup.
            byte[] b;
            string value;
            switch (type)
            {
                // The register arrives most significant byte first.
                case "UINT16":
                    {
                        b = new byte[2];
                        // The bytes are copied in reverse, with j counting down from 1, so
                        // BitConverter on a little-endian host reads the wire's big-endian value.
                        // For example, arr[index]=0x01 and arr[index+1]=0x02 give b={0x02,0x01},
                        // which decodes to 0x0102, or 258.
                        for (int i = index, j = 1; i < index + 2; i++, j--)
                        {
                            b[j] = arr[i];
                        }
                        UInt16 iValue = BitConverter.ToUInt16(b, 0);
                        value = iValue.ToString();
                        break;
                    }
                // Two registers hold one 32-bit unsigned value, treated as a single big-endian
                // block. The first of the four bytes is the most significant.
                case "UINT32":
                    {
                        b = new byte[4];
                        // Full four-byte reversal. The bytes 00 01 00 00 become b={00,00,01,00},
                        // which decodes to 0x00010000, or 65536.
                        for (int i = index, j = 3; i < index + 4; i++, j--)
                        {
                            b[j] = arr[i];
                        }
                        UInt32 iValue = BitConverter.ToUInt32(b, 0);
                        value = iValue.ToString();
                        break;
                    }
                // The IEEE single is sent big-endian across four bytes and is reversed the same
                // way as UINT32.
                case "FLOAT32":
                    {
                        b = new byte[4];
                        for (int i = index, j = 3; i < index + 4; i++, j--)
                        {
                            b[j] = arr[i];
                        }
                        float fValue = BitConverter.ToSingle(b, 0);
                        // The invariant culture keeps '.' as the decimal separator whatever the
                        // machine's regional settings. This differs from the FGM160 and default
                        // cases, which format with the current culture.
                        value = fValue.ToString(CultureInfo.InvariantCulture);

                        break;
                    }
                // Four registers hold a big-endian IEEE double, so all eight bytes are reversed
                // before conversion.
                case "FLOAT64":
                    {
                        b = new byte[8];
                        for (int i = index, j = 7; i < index + 8; i++, j--)
                        {
                            b[j] = arr[i];
                        }
                        double f64Value = BitConverter.ToDouble(b, 0);
                        value = f64Value.ToString(CultureInfo.InvariantCulture);
                        break;
                    }
                // Decoded exactly like UINT16: two big-endian bytes shown as an unsigned integer.
                case "INDIRECT":
                    {
                        b = new byte[2];
                        for (int i = index, j = 1; i < index + 2; i++, j--)
                        {
                            b[j] = arr[i];
                        }
                        UInt16 indValue = BitConverter.ToUInt16(b, 0);
                        value = indValue.ToString();
                        break;
                    }
                // Text bytes are kept in wire order, with no reversal. Only the field length
                // depends on the address.
                case "STRING":
                    {
                        // The width comes from the address, not from the data. Address 10166 takes
                        // 16 bytes, addresses 152, 162 and 188 take 20, and every other STRING
                        // address takes 32.
                        if (address == 10166)
                            b = new byte[16];//MWC fields
                        else if (address == 152 || address == 162 || address == 188)
                        {
                            b = new byte[20];
                        }
                        else
                        {
                            b = new byte[32];//Tag number and Description
                        }
                        // This is a straight copy with j counting up, so arr must hold b.Length
                        // bytes from index onward.
                        for (int i = index, j = 0; i < index + b.Length; i++, j++)
                        {
                            b[j] = arr[i];
                        }

                       // The buffer is decoded as UTF-8, and then each NUL character is replaced
                       // by a single space. Zero padding therefore turns into trailing spaces
                       // rather than being dropped. For example, "AB" followed by 14 zero bytes in
                       // a 16-byte field becomes "AB" plus 14 spaces. Nothing is trimmed.
                       value = Regex.Replace(Encoding.UTF8.GetString(b, 0, b.Length), @"[\0]", " ");
                        break;
                    }
                // This is the fallback when the address has no entry. The four bytes are copied in
                // arr's own order, so the buffer is taken as already matching the host's byte
                // order.
                case "FGM160":
                    {
                        b = new byte[4];
                        // Unlike the other cases, this copy does not reverse the bytes: b[0] is
                        // arr[index] and b[3] is arr[index+3].
                        for (int i = index, j = 0; i < index + 4; i++, j++)
                        {
                            b[j] = arr[i];
                        }
                        float fValue = BitConverter.ToSingle(b, 0);
                        // The custom format always writes at least one integer digit and drops
                        // trailing zeros after the decimal point. The separator itself disappears
                        // when no fraction is left, so 2.5f prints as "2.5", 3f prints as "3" and
                        // 0.5f prints as "0.5". The current culture supplies the separator.
                        value = fValue.ToString("################0.################");
                        break;
                    }
                // This is reached only when the type table holds a name not listed above. Such a
                // value is read as a big-endian float.
                default:
                    {
                        b = new byte[4];
                        // The four bytes are reversed exactly as in FLOAT32.
                        for (int i = index, j = 3; i < index + 4; i++, j--)
                        {
                            b[j] = arr[i];
                        }
                        float fValue = BitConverter.ToSingle(b, 0);
                        // Uses the same culture-dependent format as FGM160, not the invariant
                        // formatting of FLOAT32. For example, 2.5f shows as "2,5" under a culture
                        // that uses a comma.
                        value = fValue.ToString("################0.################");
                        break;
                    }

            }
            // Every case assigns value before breaking, so a string is always returned. Numeric
            // types give their decimal text, and STRING gives its fixed-width text with NULs
            // turned into spaces.
            return value;
        }
    }
}
