using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

//for serialization
using System.Xml.Serialization;
//for I/O
using System.IO;
using System.Collections.Generic;

namespace BadAtomXNA
{
    #region Waypoint Structure
    /// <summary>
    /// Waypoint structure defining a name and a point.
    /// </summary>
    public struct Waypoint
    {
        public string name;         
        public Vector3 point;
        
        //simple constructor
        public Waypoint(string waypointName, Vector3 waypointPoint)
        {
            name = waypointName;
            point = waypointPoint;
        }
    }
    #endregion

    #region WaypointList Class
    //////////////////////////////////////////////////////////////////////////
    //WaypointList class to store a list of waypoints
    public class WaypointList
    {
        //list to store the waypoints
        public List<Waypoint> waypoints = new List<Waypoint>();

        //returns the point of the named waypoint
        public Vector3 GetPoint(string name)
        {
            // Linear search with case-sensitive string equality; with duplicate names the first
            // one wins.
            foreach (Waypoint wp in waypoints)
            {
                if (wp.name == name)
                    return wp.point;
            }
            // An unknown name returns the origin, which cannot be told apart from a waypoint
            // placed at zero.
            return Vector3.Zero;
        }

        /// <summary>
        /// Returns the same list as the public field, not a copy, so callers can modify it.
        /// Not serialized: the field already is, and both would load into the one list.
        /// </summary>
        [XmlIgnore]
        public List<Waypoint> Waypoints
        {
            get { return waypoints; }
        }

        // Serialize to xml file
        public bool Save(string filename, string pathname)
        {
            // The directory is created if absent; filename is expected to lie inside pathname, but
            // this is not checked.
            if (Directory.Exists(pathname) == false)
                Directory.CreateDirectory(pathname);

            // File.Create overwrites any existing file of that name.
            Stream stream = System.IO.File.Create(filename);
            if (stream == null)
                return false;
            XmlSerializer serializer = new XmlSerializer(typeof(WaypointList));
            serializer.Serialize(stream, this);
            serializer = null;
            stream.Close();
            stream = null;
            return true;
        }

        // Deserialize from xml file
        public static WaypointList Load(string filename)
        {
            Stream stream;
            try
            {
                // Only a missing file yields null; other I/O errors and malformed XML propagate.
                stream = File.OpenRead(filename);
            }
            catch (FileNotFoundException ex)
            {
                System.Console.WriteLine("WaypointList load error:" + ex.Message);
                stream = null;
            }
            if (stream == null)
                return null;
            XmlSerializer serializer = new XmlSerializer(typeof(WaypointList));
            WaypointList value;
            try { value = (WaypointList)serializer.Deserialize(stream); }
            finally { stream.Close(); }
            serializer = null;
            stream = null;
            return value;
        }
    }
    #endregion
}
