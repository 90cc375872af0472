/*
 * Tests Records, a store of location records keyed by MAC address that is saved to and loaded from
 * the tab-separated file named by its fixfile field. Each test gets a fresh Records and its own
 * temp folder. Records are added with Add, then read back by lookup, by index, through the
 * GetFirst/GetNext cursor, or through a Save and Load round trip. The Record alias picks
 * ILSWAPmanager.Record over the Record class that the Xunit namespace also supplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ILSWAPmanager;
using Xunit;
using Record = ILSWAPmanager.Record;

namespace IntermecLocationServices.Tests
{
    public class RecordsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly Records records = new Records();

        public RecordsTests()
        {
            Directory.CreateDirectory(dir);
            // Pointing fixfile into this test's folder keeps every Save and Load away from any
            // shared file.
            records.fixfile = Path.Combine(dir, "ILSWAPdata.dat");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        List<string> Macs()
        {
            List<string> macs = new List<string>();
            // The cursor runs from GetFirst until GetNext returns null, so the list follows stored
            // order.
            for (Record rec = records.GetFirst(); rec != null; rec = records.GetNext())
                macs.Add(rec.MacAddress);
            return macs;
        }

        [Fact]
        public void AddExistGetUpdate()
        {
            records.Add("00:40:96:00:00:01", false, "Dock", "DK01", 47.5, -122.25, 3.5f);
            records.Add("00:40:96:00:00:02", true, "Gate", "GT01", 1, 2, 3);

            // Exist returns the zero-based index of a match, here 1 for the second record added,
            // and -1 when there is none; Get returns null instead.
            Assert.Equal(1, records.Exist("00:40:96:00:00:02"));
            Assert.Equal(-1, records.Exist("00:40:96:00:00:09"));
            Assert.Null(records.Get("00:40:96:00:00:09"));

            // Update overwrites every field except the MAC. A count of 2 afterwards shows it
            // changed the record instead of adding one.
            records.Update("00:40:96:00:00:01", true, "Dock east", "DK02", 47.75, -122.5, 4.25f);
            Record rec = records.Get("00:40:96:00:00:01");
            Assert.Equal(new object[] { true, "Dock east", "DK02", 47.75, -122.5, 4.25f },
                new object[] { rec.Complete, rec.Description, rec.LocationID, rec.Latitude, rec.Longitude, rec.Altitude });
            Assert.Equal(2, records.Count);
        }

        [Fact]
        public void DeleteRemovesOnlyThatRecord()
        {
            records.Add("A", false, "", "", 0, 0, 0);
            records.Add("B", false, "", "", 0, 0, 0);
            records.Delete("A");
            // Deleting a MAC that isn't stored neither throws nor removes anything.
            records.Delete("Z");
            Assert.Equal(new[] { "B" }, Macs());
        }

        [Fact]
        public void SortOrdersByMacAddress()
        {
            foreach (string mac in new[] { "00:40:96:00:00:0C", "00:40:96:00:00:0A", "00:40:96:00:00:0B" })
                records.Add(mac, false, "", "", 0, 0, 0);
            // Records keep insertion order until Sort arranges them by MAC string.
            records.Sort();
            Assert.Equal(new[] { "00:40:96:00:00:0A", "00:40:96:00:00:0B", "00:40:96:00:00:0C" }, Macs());
        }

        [Fact]
        public void GetFirstGetNextWalkAllRecords()
        {
            // An empty store yields null from GetFirst, and GetNext yields null once past the last
            // record.
            Assert.Null(records.GetFirst());
            records.Add("A", false, "", "", 0, 0, 0);
            records.Add("B", false, "", "", 0, 0, 0);
            Assert.Equal("A", records.GetFirst().MacAddress);
            Assert.Equal("B", records.GetNext().MacAddress);
            Assert.Null(records.GetNext());
        }

        [Fact]
        public void SaveThenLoadGivesTheSameRecords()
        {
            records.Add("00:40:96:00:00:01", true, "Front office", "OFF1", 47.6062, -122.3321, 12.5f);
            records.Add("00:40:96:00:00:02", false, "Warehouse", "WH01", -33.25, 151.125, -2);
            records.Save();
            // One line per record, tab-separated: MAC, "X" for a true Complete, description,
            // location ID, latitude, longitude and altitude, with dot decimals.
            Assert.Equal("00:40:96:00:00:01\tX\tFront office\tOFF1\t47.6062\t-122.3321\t12.5",
                File.ReadAllLines(records.fixfile)[0]);

            Records loaded = new Records();
            loaded.fixfile = records.fixfile;
            loaded.Load();
            Assert.Equal(2, loaded.Count);
            for (int i = 0; i < 2; i++)
            {
                // GetRecord reads by zero-based index. Every field must survive the round trip,
                // including the negative float altitude -2.
                Record a = records.GetRecord(i), b = loaded.GetRecord(i);
                Assert.Equal(new object[] { a.MacAddress, a.Complete, a.Description, a.LocationID, a.Latitude, a.Longitude, a.Altitude },
                    new object[] { b.MacAddress, b.Complete, b.Description, b.LocationID, b.Latitude, b.Longitude, b.Altitude });
            }
        }

        [Fact]
        public void LoadOfMissingFileKeepsRecords()
        {
            records.Add("A", false, "", "", 0, 0, 0);
            records.fixfile = Path.Combine(dir, "missing.dat");
            // Loading a file that doesn't exist leaves the current records untouched and throws
            // nothing.
            records.Load();
            Assert.Equal(new[] { "A" }, Macs());
        }

        [Fact]
        public void FileErrorsReachTheCaller()
        {
            File.WriteAllText(records.fixfile, "A\tX\tDock\tDK01\t1\t2\t3\nB\t \tGate\tGT01\tnorth\t2\t3\n");
            // Line B's latitude "north" makes Load throw FormatException. Line A, read before it,
            // stays in the store, as the Save below writes A alone.
            Assert.Throws<FormatException>(() => records.Load());
            // The file is not left open: saving it again works.
            records.Save();
            Assert.Equal(new[] { "A\tX\tDock\tDK01\t1\t2\t3" }, File.ReadAllLines(records.fixfile));

            records.fixfile = Path.Combine(dir, "missing", "ILSWAPdata.dat");
            // Saving into a folder that doesn't exist lets DirectoryNotFoundException reach the
            // caller.
            Assert.Throws<DirectoryNotFoundException>(() => records.Save());
        }
    }
}
