/*
 * Holds timed narrative entries and reads or writes the whole list as XML. Each entry has an event
 * time, a cue name, up to three lines of quote text, a duration and two timer values. Entries
 * compare by event time, so sorting the list orders them chronologically. Save writes to the given
 * path and, if access is refused, falls back to a storage device the user picks; Load returns null
 * for a missing file.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BoxCollider;

namespace BadAtomXNA
{
    public struct Narrative : IComparable
    {
        public int ID;
        public float eventTime;
        public string cuename;
        public string quote;
        public string quote2;
        public string quote3;
        public float duration;
        public int startTimer;
        public int stopTimer;

        //used for adding narratives in code
        public Narrative(int narrativeID, float narrativeEventTime, string narrativeCuename, string narrativeQuote, string narrativeQuote2, string narrativeQuote3, float narrativeDuration, int narrativeStartTimer, int narrativeStopTimer)
        {
            ID = narrativeID;
            eventTime = narrativeEventTime;
            cuename = narrativeCuename;
            quote = narrativeQuote;
            quote2 = narrativeQuote2;
            quote3 = narrativeQuote3;
            duration = narrativeDuration;
            startTimer = narrativeStartTimer;
            stopTimer = narrativeStopTimer;
        }

        /// <summary>
        /// Casts without checking, so comparing with a non-Narrative throws InvalidCastException
        /// and comparing with null throws NullReferenceException. Equal event times compare as 0,
        /// and List.Sort does not keep the relative order of such entries.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            Narrative d = (Narrative)obj;
            if (eventTime > d.eventTime)
            {
                return 1;
            }
            else if (eventTime < d.eventTime)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }



    public class NarrativeList
    {
        /// <summary>
        /// The only serialized member: XmlSerializer writes this public list along with the public
        /// fields of each entry.
        /// </summary>
        public List<Narrative> narratives = new List<Narrative>();

        public bool Save(string filename)
        {
            Stream stream;
            // first try to open the titlestorage directly!
            try
            {
                // File.Create truncates any existing file at this path.
                stream = File.Create(filename);
            }
            catch (System.UnauthorizedAccessException uae)
            {
                uae.ToString();
                // Blocks until the device selector completes. A null device means none was chosen,
                // and the save then returns false.
                IAsyncResult result = Guide.BeginShowStorageDeviceSelector(null, null);
                while (!result.IsCompleted) ;
                StorageDevice device = Guide.EndShowStorageDeviceSelector(result);
                if (device == null) return false;
                StorageContainer container = device.OpenContainer("BadAtomXNA");
                // The fallback ignores the name passed in and always writes Narrative.xml inside
                // the BadAtomXNA container.
                filename = Path.Combine(container.Path, "Narrative.xml");

                //trouble opening directly, redirect to write in storage device container.
                stream = File.Create(filename);
                if (stream == null)
                {
                    container.Dispose();
                    return false;
                }

                XmlSerializer serializer = new XmlSerializer(typeof(NarrativeList));
                serializer.Serialize(stream, this);
                serializer = null;

                stream.Close();
                stream = null;

                container.Dispose();

                //now all is well.
                return true;
            }
            if (stream == null) { return false; }

            XmlSerializer narrativeSerializer = new XmlSerializer(typeof(NarrativeList));
            narrativeSerializer.Serialize(stream, this);
            narrativeSerializer = null;

            stream.Close();
            stream = null;

            return true;
        }

        public static NarrativeList Load(string filename)
        {
            Stream stream;
            try
            {
                // Only FileNotFoundException is caught here. Other open errors, and any
                // deserialization error, propagate to the caller.
                stream = File.OpenRead(filename);
            }
            catch (FileNotFoundException e)
            {
                Console.WriteLine("NarrativeList load error:" + e.Message);
                stream = null;
            }

            if (stream == null) { return null; }

            XmlSerializer serializer = new XmlSerializer(typeof(NarrativeList));
            NarrativeList narrativeList;
            // The finally block closes the stream even when the XML is malformed and Deserialize
            // throws.
            try { narrativeList = (NarrativeList)serializer.Deserialize(stream); }
            finally { stream.Close(); }
            serializer = null;

            stream = null;

            return narrativeList;
        }
    }
}
