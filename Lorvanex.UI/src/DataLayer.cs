/*
 * Stores measurement log rows and a single status record in a local SQLite file and reads them
 * back as plain objects. CheckTheDatabaseExists has to run first so that the file and its tables
 * exist. Every other method builds its own connection from the shared databaseFile path, runs one
 * command and closes it, so no connection or transaction spans calls. InsertDataLog writes each
 * row's timestamp as sortable text. FetchDataLogForSparkGraphs reads the last six hours back and
 * pads the gaps with zero rows, giving a plot an evenly spaced series.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Lorvanex.UI
{
    public class DataLayer
    {
        /// <summary>
        /// A relative path, so the file is resolved against the process's current working
        /// directory. Because the field is static, changing it redirects every instance, and
        /// CheckTheDatabaseExists must then run again so the new file gets its tables.
        /// </summary>
        public static string databaseFile = "Lorvanex.sqlite";

        /// <summary>
        /// Creates the file if it is missing, then each table if it is missing. Existing tables
        /// keep their rows and are not altered, even if their columns differ from this schema, so
        /// repeated calls change nothing.
        /// </summary>
        public void CheckTheDatabaseExists()
        {
            if (!File.Exists(databaseFile))
            {
                SQLiteConnection.CreateFile(databaseFile);
            }

            // The three statements share one command text, which the SQLite provider runs in order
            // within a single ExecuteNonQuery. In LogData each REAL measurement has an INTEGER
            // unit code, and every column except Id and DateCreated may be NULL. DateCreated is
            // TEXT, so time filtering depends on the fixed-width format written by InsertDataLog.
            const string command = @"CREATE TABLE IF NOT EXISTS 'LogData' (
                'Id'    INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, 
                'DateCreated'   TEXT NOT NULL,
                'Velocity'  REAL,
                'VelocityUnit'  INTEGER,
                'ActualVolumeFlow'  REAL,
                'ActualVolumeFlowUnit'  INTEGER,
                'StandardVolumeFlow'    REAL,
                'StandardVolumeFlowUnit'    INTEGER,
                'MassFlow'  REAL,
                'MassFlowUnit'  INTEGER,
                'TotalMass' REAL,
                'TotalMassUnit' INTEGER,
                'VOS'   REAL,
                'VOSUnit'   INTEGER,
                'Pressure'  REAL,
                'PressureUnit'  INTEGER,
                'Temperature'   REAL,
                'TemperatureUnit'   INTEGER,
                'TotalActualVolume' REAL,
                'TotalActualVolumeUnit' INTEGER,
                'TotalStandardVolume'   REAL,
                'TotalStandardVolumeUnit'   INTEGER,
                'Density'   REAL,
                'DensityUnit'   INTEGER
            );

            CREATE TABLE IF NOT EXISTS 'Users' (
            'Id'    INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
            'Username'  TEXT NOT NULL,
            'Password'  TEXT NOT NULL,
            'AccessLevel'   TEXT NOT NULL);

            CREATE TABLE IF NOT EXISTS 'Status' (
            'Id'    INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
            'SlaveId'   INTEGER NOT NULL,
            'CommPort'  INTEGER NOT NULL);
            ";

            // Version=3 selects the SQLite 3 format; each method rebuilds this same string from
            // databaseFile.
            var connection = new SQLiteConnection("Data Source=" + databaseFile + ";Version=3;");
            connection.Open();
            var createCommand = new SQLiteCommand(command, connection);
            createCommand.ExecuteNonQuery();
            connection.Close();
        }

        /// <summary>
        /// Replaces the whole Status table with the given record, so after a successful call it
        /// holds exactly this one row. The caller's Id is written as given rather than generated,
        /// and FetchStatusData must be asked for that Id to read the row back.
        /// </summary>
        public void InsertStatusData(StatusData data)
        {
            var connection = new SQLiteConnection("Data Source=" + databaseFile + ";Version=3;");
            connection.Open();

            // The DELETE runs before the INSERT in the same command, which lets a repeated call
            // with the same Id succeed instead of failing on the primary key.
            const string command = @"DELETE FROM 'Status'; INSERT INTO 'Status' (
                'Id', 
                'SlaveId', 
                'CommPort') 
                VALUES (
                @Id, 
                @SlaveId, 
                @CommPort);";

            var insertCommand = new SQLiteCommand(connection)
            {
                CommandText = command
            };

            insertCommand.Parameters.AddWithValue("@Id", data.Id);
            insertCommand.Parameters.AddWithValue("@SlaveId", data.SlaveId);
            insertCommand.Parameters.AddWithValue("@CommPort", data.CommPort);

            insertCommand.ExecuteNonQuery();
            connection.Close();
        }

        /// <summary>
        /// Returns null when no row has this id. Id is the primary key, so at most one row matches.
        /// </summary>
        public StatusData FetchStatusData(int id)
        {
            StatusData data = null;
            var connection = new SQLiteConnection("Data Source=" + databaseFile + ";Version=3;");
            connection.Open();
            
            var command = connection.CreateCommand();
            command.CommandText = "SELECT Id, SlaveId, CommPort FROM Status WHERE Id = @Id;";
            command.Parameters.AddWithValue("@Id", id);

            var rdr = command.ExecuteReader();

            while (rdr.Read())
            {
                data = new StatusData()
                {
                    Id = (Convert.ToInt32(rdr["Id"], CultureInfo.InvariantCulture)),
                    SlaveId = (Convert.ToInt32(rdr["SlaveId"], CultureInfo.InvariantCulture)),
                    CommPort = (Convert.ToInt32(rdr["CommPort"], CultureInfo.InvariantCulture)),
                };
            }

            connection.Close();

            return data;
        }
        
        /// <summary>
        /// Id is left out of the column list, so SQLite assigns the next AUTOINCREMENT value,
        /// starting at 1.
        /// </summary>
        public void InsertDataLog(LogData data)
        {
            var connection = new SQLiteConnection("Data Source=" + databaseFile + ";Version=3;");
            connection.Open();

            const string command = @"INSERT INTO 'LogData' (
                'DateCreated', 
                'Velocity', 
                'VelocityUnit', 
                'ActualVolumeFlow', 
                'ActualVolumeFlowUnit', 
                'StandardVolumeFlow', 
                'StandardVolumeFlowUnit', 
                'MassFlow', 
                'MassFlowUnit', 
                'TotalMass', 
                'TotalMassUnit', 
                'VOS', 
                'VOSUnit', 
                'Pressure', 
                'PressureUnit', 
                'Temperature', 
                'TemperatureUnit', 
                'TotalActualVolume', 
                'TotalActualVolumeUnit', 
                'TotalStandardVolume', 
                'TotalStandardVolumeUnit', 
                'Density', 
                'DensityUnit') 
                VALUES (
                @DateCreated, 
                @Velocity, 
                @VelocityUnit, 
                @ActualVolumeFlow, 
                @ActualVolumeFlowUnit, 
                @StandardVolumeFlow, 
                @StandardVolumeFlowUnit, 
                @MassFlow, 
                @MassFlowUnit, 
                @TotalMass, 
                @TotalMassUnit, 
                @VOS, 
                @VOSUnit, 
                @Pressure, 
                @PressureUnit, 
                @Temperature, 
                @TemperatureUnit, 
                @TotalActualVolume, 
                @TotalActualVolumeUnit, 
                @TotalStandardVolume, 
                @TotalStandardVolumeUnit, 
                @Density, 
                @DensityUnit);";

            var insertCommand = new SQLiteCommand(connection)
            {
                CommandText = command
            };

            // The stamp is written largest unit first with a 24-hour clock, for example 21:05:03
            // for five past nine in the evening. Because of this order, comparing two stamps as
            // strings matches their time order, which the WHERE clause in
            // FetchDataLogForSparkGraphs relies on. Fractional seconds are dropped.
            insertCommand.Parameters.AddWithValue("@DateCreated", data.DateCreated.ToString("yyyy-MM-dd HH:mm:ss"));
            insertCommand.Parameters.AddWithValue("@Velocity", data.Velocity);
            insertCommand.Parameters.AddWithValue("@VelocityUnit", data.VelocityUnit);
            insertCommand.Parameters.AddWithValue("@ActualVolumeFlow", data.ActualVolumeFlow);
            insertCommand.Parameters.AddWithValue("@ActualVolumeFlowUnit", data.ActualVolumeFlowUnit);
            insertCommand.Parameters.AddWithValue("@StandardVolumeFlow", data.StandardVolumeFlow);
            insertCommand.Parameters.AddWithValue("@StandardVolumeFlowUnit", data.StandardVolumeFlowUnit);
            insertCommand.Parameters.AddWithValue("@MassFlow", data.MassFlow);
            insertCommand.Parameters.AddWithValue("@MassFlowUnit", data.MassFlowUnit);
            insertCommand.Parameters.AddWithValue("@TotalMass", data.TotalMass);
            insertCommand.Parameters.AddWithValue("@TotalMassUnit", data.TotalMassUnit);
            // VelocityOfSound is stored under the column name VOS and read back from that column.
            insertCommand.Parameters.AddWithValue("@VOS", data.VelocityOfSound);
            insertCommand.Parameters.AddWithValue("@VOSUnit", data.VelocityOfSoundUnit);
            insertCommand.Parameters.AddWithValue("@Pressure", data.Pressure);
            insertCommand.Parameters.AddWithValue("@PressureUnit", data.PressureUnit);
            insertCommand.Parameters.AddWithValue("@Temperature", data.Temperature);
            insertCommand.Parameters.AddWithValue("@TemperatureUnit", data.TemperatureUnit);
            insertCommand.Parameters.AddWithValue("@TotalActualVolume", data.TotalActualVolume);
            insertCommand.Parameters.AddWithValue("@TotalActualVolumeUnit", data.TotalActualVolumeUnit);
            insertCommand.Parameters.AddWithValue("@TotalStandardVolume", data.TotalStandardVolume);
            insertCommand.Parameters.AddWithValue("@TotalStandardVolumeUnit", data.TotalStandardVolumeUnit);
            insertCommand.Parameters.AddWithValue("@Density", data.Density);
            insertCommand.Parameters.AddWithValue("@DensityUnit", data.DensityUnit);

            insertCommand.ExecuteNonQuery();
            connection.Close();
        }

        /// <summary>
        /// Returns every stored row newer than six hours ago, plus zero-valued filler rows for each
        /// 10-second slot that has no reading near it, all ordered by time. Where data is missing,
        /// a plot of the series drops to zero instead of breaking.
        /// </summary>
        public List<LogData> FetchDataLogForSparkGraphs()
        {
            var connection = new SQLiteConnection("Data Source=" + databaseFile + ";Version=3;");
            connection.Open();

            var command = connection.CreateCommand();
            command.CommandText =
                @"SELECT Id, DateCreated, 
            Velocity, 
            VelocityUnit, 
            ActualVolumeFlow, 
            ActualVolumeFlowUnit, 
            StandardVolumeFlow, 
            StandardVolumeFlowUnit, 
            MassFlow, 
            MassFlowUnit, 
            TotalMass, 
            TotalMassUnit, 
            VOS, 
            VOSUnit, 
            Pressure, 
            PressureUnit, 
            Temperature, 
            TemperatureUnit, 
            TotalActualVolume, 
            TotalActualVolumeUnit, 
            TotalStandardVolume, 
            TotalStandardVolumeUnit, 
            Density, 
            DensityUnit FROM LogData WHERE DateCreated > @Since;";
            // The cutoff uses the same text pattern as the stored stamps, so the string comparison
            // is chronological.
            command.Parameters.AddWithValue("@Since", DateTime.Now.AddHours(-6).ToString("yyyy-MM-dd HH:mm:ss"));

            var rdr = command.ExecuteReader();
            var result = new List<LogData>();

            while (rdr.Read())
            {
                // Each column goes through Convert, so a NULL in any measurement or unit column,
                // which the schema permits, makes this throw instead of producing a default.
                var data = new LogData()
                {
                    Id = Convert.ToInt32(rdr["Id"], CultureInfo.InvariantCulture),
                    DateCreated = Convert.ToDateTime(rdr["DateCreated"], CultureInfo.InvariantCulture),
                    Velocity = Convert.ToSingle(rdr["Velocity"], CultureInfo.InvariantCulture),
                    VelocityUnit = Convert.ToInt32(rdr["VelocityUnit"], CultureInfo.InvariantCulture),
                    ActualVolumeFlow = Convert.ToSingle(rdr["ActualVolumeFlow"], CultureInfo.InvariantCulture),
                    ActualVolumeFlowUnit = Convert.ToInt32(rdr["ActualVolumeFlowUnit"], CultureInfo.InvariantCulture),
                    StandardVolumeFlow = Convert.ToSingle(rdr["StandardVolumeFlow"], CultureInfo.InvariantCulture),
                    StandardVolumeFlowUnit = Convert.ToInt32(rdr["StandardVolumeFlowUnit"], CultureInfo.InvariantCulture),
                    MassFlow = Convert.ToSingle(rdr["MassFlow"], CultureInfo.InvariantCulture),
                    MassFlowUnit = Convert.ToInt32(rdr["MassFlowUnit"], CultureInfo.InvariantCulture),
                    TotalMass = Convert.ToSingle(rdr["TotalMass"], CultureInfo.InvariantCulture),
                    TotalMassUnit = Convert.ToInt32(rdr["TotalMassUnit"], CultureInfo.InvariantCulture),
                    VelocityOfSound = Convert.ToSingle(rdr["VOS"], CultureInfo.InvariantCulture),
                    VelocityOfSoundUnit = Convert.ToInt32(rdr["VOSUnit"], CultureInfo.InvariantCulture),
                    Pressure = Convert.ToSingle(rdr["Pressure"], CultureInfo.InvariantCulture),
                    PressureUnit = Convert.ToInt32(rdr["PressureUnit"], CultureInfo.InvariantCulture),
                    Temperature = Convert.ToSingle(rdr["Temperature"], CultureInfo.InvariantCulture),
                    TemperatureUnit = Convert.ToInt32(rdr["TemperatureUnit"], CultureInfo.InvariantCulture),
                    TotalActualVolume = Convert.ToSingle(rdr["TotalActualVolume"], CultureInfo.InvariantCulture),
                    TotalActualVolumeUnit = Convert.ToInt32(rdr["TotalActualVolumeUnit"], CultureInfo.InvariantCulture),
                    TotalStandardVolume = Convert.ToSingle(rdr["TotalStandardVolume"], CultureInfo.InvariantCulture),
                    TotalStandardVolumeUnit = Convert.ToInt32(rdr["TotalStandardVolumeUnit"], CultureInfo.InvariantCulture),
                    Density = Convert.ToSingle(rdr["Density"], CultureInfo.InvariantCulture),
                    DensityUnit = Convert.ToInt32(rdr["DensityUnit"], CultureInfo.InvariantCulture),
                };

                result.Add(data);
            }
            // The connection is closed before gap filling, which works only on the in-memory list.
            connection.Close();

            // Steps through the window every 10 seconds, about 2160 slots for six hours.
            // DateTime.Now is read again for the loop start, in each condition check and for the
            // query, so the window can sit slightly apart from the query's cutoff. Each slot scans
            // the whole list.
            for (var dt = DateTime.Now.AddHours(-6); dt < DateTime.Now; dt = dt.AddSeconds(10))
            {
                // A slot counts as covered when a row lies within 5 seconds on either side,
                // inclusive. For example, slot 12:00:10 is covered by a reading at 12:00:07 or
                // 12:00:15 but not by one at 12:00:16. Filler rows sit 10 seconds apart, so none
                // of them ever covers the next slot.
                if (result.Any(x => x.DateCreated >= dt.AddSeconds(-5) && x.DateCreated <= dt.AddSeconds(5)))
                {
                    continue;
                }

                // Fillers have Id 0, which stored rows never get, and zero in every value and unit
                // field.
                var spdata = new LogData()
                {
                    Id = 0,
                    DateCreated = dt,
                    Velocity = 0,
                    VelocityUnit = 0,
                    ActualVolumeFlow = 0,
                    ActualVolumeFlowUnit = 0,
                    StandardVolumeFlow = 0,
                    StandardVolumeFlowUnit = 0,
                    MassFlow = 0,
                    MassFlowUnit = 0,
                    TotalMass = 0,
                    TotalMassUnit = 0,
                    VelocityOfSound = 0,
                    VelocityOfSoundUnit = 0,
                    Pressure = 0,
                    PressureUnit = 0,
                    Temperature = 0,
                    TemperatureUnit = 0,
                    TotalActualVolume = 0,
                    TotalActualVolumeUnit = 0,
                    TotalStandardVolume = 0,
                    TotalStandardVolumeUnit = 0,
                    Density = 0,
                    DensityUnit = 0
                };

                result.Add(spdata);
            }

            // Real rows and filler rows were appended in separate passes, so this sort interleaves
            // them into one series.
            return result.OrderBy(x => x.DateCreated).ToList();
        }

        /// <summary>
        /// Empties the log table but keeps it. Under AUTOINCREMENT, new rows continue from the
        /// highest Id used so far instead of restarting at 1.
        /// </summary>
        public void ClearDataLog()
        {
            var connection = new SQLiteConnection("Data Source=" + databaseFile + ";Version=3;");

            connection.Open();

            var command = "DELETE FROM 'LogData';";

            var createCommand = new SQLiteCommand(connection)
            {
                CommandText = command
            };

            createCommand.ExecuteNonQuery();

            connection.Close();
        }
    }

    /// <summary>
    /// One plot point as an X and a Y value.
    /// </summary>
    public class SparkLinePlotInfo
    {
        public double YValue { get; set; }
        public double XValue { get; set; }
    }

    /// <summary>
    /// One LogData row in memory. Each float measurement is paired with an int unit code, and Id is
    /// 0 for the filler rows made by FetchDataLogForSparkGraphs.
    /// </summary>
    public class LogData
    {
        public int Id { get; set; }
        public DateTime DateCreated { get; set; }
        public float Velocity { get; set; }
        public int VelocityUnit { get; set; }
        public float ActualVolumeFlow { get; set; }
        public int ActualVolumeFlowUnit { get; set; }
        public float StandardVolumeFlow { get; set; }
        public int StandardVolumeFlowUnit { get; set; }
        public float MassFlow { get; set; }
        public int MassFlowUnit { get; set; }
        public float TotalMass { get; set; }
        public int TotalMassUnit { get; set; }
        public float VelocityOfSound { get; set; }
        public int VelocityOfSoundUnit { get; set; }
        public float Pressure { get; set; }
        public int PressureUnit { get; set; }
        public float Temperature { get; set; }
        public int TemperatureUnit { get; set; }
        public float TotalActualVolume { get; set; }
        public int TotalActualVolumeUnit { get; set; }
        public float TotalStandardVolume { get; set; }
        public int TotalStandardVolumeUnit { get; set; }
        public float Density { get; set; }
        public int DensityUnit { get; set; }
    }
}
