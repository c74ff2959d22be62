/*
 * A Slide holds an image name, a dialog id and a display time. StoryboardList stores a list of
 * slides as XML through XmlSerializer, which writes and reads the public fields.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace BadAtomXNA
{
	/// <summary>
	/// This file contains storyboard informatio.
	/// </summary>
	public struct Slide
	{
		public string image;
		public string dialogID;
		public float slideTime;

		public Slide(string SB_image, string SB_dialogID, float SB_slideTime)
		{
			image = SB_image;
			dialogID = SB_dialogID;
			slideTime = SB_slideTime;
		}
	}

	public class StoryboardList
	{
		public List<Slide> slides = new List<Slide>();
		/// <summary>
		/// File.Create overwrites any existing file, and any exception it throws is not caught
		/// here.
		/// </summary>
		public bool Save(string filename)
		{
			Stream stream = File.Create(filename);
			if (stream == null) return false;
			XmlSerializer serializer = new XmlSerializer(typeof(StoryboardList));
			serializer.Serialize(stream, this);
			serializer = null;
			stream.Close();
			stream = null;

			return true;
		}
		// static load
		public static StoryboardList Load(string filename)
		{
			Stream stream;
			// Only a missing file gives null. Other open errors, and XML errors raised by
			// Deserialize, propagate to the caller, with the stream still closed by the finally
			// block.
			try
			{
				stream = File.OpenRead(filename);
			}
			catch (System.IO.FileNotFoundException ex)
			{
				Console.WriteLine("StoryboardList load error:" + ex.Message);
				stream = null;
			}
			if (stream == null) return null;
			XmlSerializer serializer = new XmlSerializer(typeof(StoryboardList));
			StoryboardList storyboard;
			try { storyboard = (StoryboardList)serializer.Deserialize(stream); }
			finally { stream.Close(); }
			serializer = null;
			stream = null;
			return storyboard;
		}
	}
}
