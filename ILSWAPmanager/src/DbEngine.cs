/*
 * Keeps an in-memory list of records keyed by MAC address and persists it to a tab-separated text
 * file. Callers add, update, delete and look up records by MAC address or by position, or walk
 * them with a shared cursor. A dirty flag set by each change decides whether Sort and Save do any
 * work. Load replaces the list from the file and clears the flag. A private helper computes the
 * great-circle distance between two records' coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ILSWAPmanager
{
    /// <summary>
    /// One entry per MAC address, holding its description, location ID, coordinates and a
    /// completion flag.
    /// </summary>
    class Record
    {
        public string MacAddress;
        public string Description;
        public string LocationID;
        public Double Latitude;
        public Double Longitude;
        public Single Altitude;
        public Boolean Complete;
        
        
        public Record(string mcaddress, Boolean complete, string description, string LocID, Double lat, Double lon, Single alt)
        {
            MacAddress = mcaddress;
            Description = description;
            LocationID = LocID;
            Longitude = lon;
            Latitude = lat;
            Altitude = alt;
            Complete = complete;
        }
    }

    class Records
    {
        /// <summary>
        /// Used as the lock object by most methods. Lock is re-entrant, so Load can call Add while
        /// already holding it.
        /// </summary>
        private List<Record> RecordsList;
        /// <summary>
        /// Relative path, so the file is resolved against the process's current directory.
        /// </summary>
        public string fixfile = "ILSWAPdata.dat";

        public Records()
        {
            RecordsList = new List<Record>();
        }

        
        
        
        /// <summary>
        /// Cursor shared by GetFirst and GetNext for every caller of this instance.
        /// </summary>
        private Int32 Index;
        /// <summary>
        /// Set by Add, Delete and Update. Cleared only at the end of a successful Load.
        /// </summary>
        private Boolean IsDirty;
        

        /// <summary>
        /// Inserting at Count appends the record. No duplicate check is made, so a repeated MAC
        /// address adds a second entry, and lookups return the first one.
        /// </summary>
        public void Add(string MacAddress, Boolean Complete, String Description, String LocId, Double lat, Double lon, Single Alt)
        {
            Int32 pos = RecordsList.Count;
            IsDirty = true;
            Record NewRecord = new Record(MacAddress, Complete, Description, LocId, lat, lon, Alt);
            lock (RecordsList)
                RecordsList.Insert(pos, NewRecord);

        }


        public void Delete(string MacAddress)
        {
            Int32 pos = Exist(MacAddress);
            if (pos != -1)
            {
                IsDirty = true;
                RecordsList.RemoveAt(pos);
            }
        }

        /// <summary>
        /// Changes every field except MacAddress. When no record matches, no record changes, but
        /// the list is still marked dirty.
        /// </summary>
        public void Update(string MacAddress, Boolean Complete, String Description, String LocID, Double lat, Double lon, Single Alt)
        {
            Int32 pos = Exist(MacAddress);
            IsDirty = true;
            if (pos != -1)
            {
                RecordsList[pos].Description = Description;
                RecordsList[pos].LocationID = LocID;
                RecordsList[pos].Latitude = lat;
                RecordsList[pos].Longitude = lon;
                RecordsList[pos].Altitude = Alt;
                RecordsList[pos].Complete = Complete;
            }
        }
        public Record GetFirst()
        {
            Record temp;
            lock (RecordsList)
                if (RecordsList.Count > 0)
                {
                    Index = 0;
                    temp = RecordsList[0];
                }
                else
                    temp = null;


            return temp;
        }
        /// <summary>
        /// Call GetFirst first: it resets Index to 0. Returns null once the cursor passes the last
        /// record.
        /// </summary>
        public Record GetNext()
        {
            Record temp;
            lock (RecordsList)
            {
                Index++;
                if (Index < RecordsList.Count)
                    temp = RecordsList[Index];
                else
                    temp = null;
            }
            return temp;
        }
        public Record GetRecord(int idx)
        {
            Record temp;
            lock (RecordsList)
                if (idx >= 0 && idx < RecordsList.Count)
                    temp = RecordsList[idx];
                else
                    temp = null;
            return temp;
        }

        public Int32 Count
        {
            get
            {
                return RecordsList.Count;
            }
        }

        /// <summary>
        /// Linear scan using string CompareTo. Returns the first match or null.
        /// </summary>
        public Record Get(string MacAddress)
        {
            if (Count > 0)
                lock (RecordsList)
                    for (Int32 i = 0; i < Count; i++)
                        if (RecordsList[i].MacAddress.CompareTo(MacAddress) == 0)
                            return RecordsList[i];
            return null;
        }

        /// <summary>
        /// Same scan as Get, but returns the position, or -1 when there is no match. Delete and
        /// Update depend on it.
        /// </summary>
        public Int32 Exist(string MacAddress)
        {
            if (Count > 0)
                lock (RecordsList)
                    for (Int32 i = 0; i < Count; i++)
                        if (RecordsList[i].MacAddress.CompareTo(MacAddress) == 0)
                            return i;
            return -1;
        }
        /// <summary>
        /// Bubble sort by MacAddress that repeats passes until one makes no swap. For example,
        /// C,A,B becomes A,C,B and then A,B,C, and a third pass confirms the order. It is skipped
        /// unless the list has at least two records and has changed.
        /// </summary>
        public void Sort()
        {
            Record temp;
            Boolean sorted = false;
            if ((Count > 1) & IsDirty)
                lock (RecordsList)
                    while (!sorted)
                    {
                        sorted = true;
                        for (int i = 0; i < Count - 1; i++)
                            if (RecordsList[i].MacAddress.CompareTo(RecordsList[i + 1].MacAddress) > 0)
                            {
                                temp = RecordsList[i];
                                RecordsList[i] = RecordsList[i + 1];
                                RecordsList[i + 1] = temp;
                                sorted = false;
                            }
                    }

        }
        public void Save()
        {
            if (IsDirty)
                lock (RecordsList)
                    using (StreamWriter s = File.CreateText(fixfile))
                    {
                        foreach (Record rec in RecordsList)
                        {
                            string compl;
                            if (rec.Complete)
                                compl = "X";
                            else
                                compl = " ";
                            s.WriteLine(rec.MacAddress + "\t" + compl + "\t" + rec.Description + "\t" +
                                rec.LocationID + "\t" + rec.Latitude.ToString() + "\t" + rec.Longitude.ToString() + "\t" + rec.Altitude.ToString());
                        }
                        s.Close();
                    }
        }
        /// <summary>
        /// If the file is missing, the StreamReader constructor throws before Clear runs, so the
        /// list and the dirty flag stay as they were.
        /// </summary>
        public void Load()
        {
            lock (RecordsList)
                try
                {
                    using (StreamReader s = new StreamReader(fixfile))
                    {
                        RecordsList.Clear();
                        while (s.Peek() >= 0)
                        {
                            // Columns must follow Save's order. Index 1 holds the completion mark.
                            string[] sfc = (s.ReadLine()).Split('\t');
                            Boolean cpl;
                            if (sfc[1] == "X")
                                cpl = true;
                            else
                                cpl = false;
                            Add(sfc[0], cpl, sfc[2], sfc[3], Convert.ToDouble(sfc[4]), Convert.ToDouble(sfc[5]), (Single)Convert.ToDouble(sfc[6]));
                        }
                        s.Close();
                    }
                    // Resets the flag that each Add above set, so a freshly loaded list counts as
                    // unchanged.
                    IsDirty = false;

                }
                catch (FileNotFoundException)
                {
                }

        }

        /// <summary>
        /// Example: 180 degrees gives π.
        /// </summary>
        private double Deg2Rad(double Adeg)
        {
            return (Adeg * Math.PI) / 180.0;
        }
        private double Rad2Deg(double Arad)
        {
            return (Arad * 180.0) / Math.PI;
        }
        /// <summary>
        /// Spherical law of cosines gives the central angle in degrees. Each degree is 60 nautical
        /// miles, times 1.1515 gives statute miles, and times 1609.344 gives meters. Points one
        /// degree of latitude apart give about 69.09 miles, which truncates to 111189 meters.
        /// </summary>
        private Int64 DistanceInMeters(Record Rec1, Record Rec2)
        {
            double theta = Rec1.Longitude - Rec2.Longitude;
            double dist = Math.Sin(Deg2Rad(Rec1.Latitude)) * Math.Sin(Deg2Rad(Rec2.Latitude)) + Math.Cos(Deg2Rad(Rec1.Latitude)) * Math.Cos(Deg2Rad(Rec2.Latitude)) * Math.Cos(Deg2Rad(theta));
            dist = Math.Acos(dist);
            dist = Rad2Deg(dist);
            double miles = dist * 60 * 1.1515;
            return (Int64)(miles * 1609.344);
        }


    }
}
