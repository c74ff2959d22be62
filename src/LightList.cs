/*
 * Holds the lighting for a level: each Light is a world-space sphere of influence with a color,
 * and LightList pairs a list of them with one ambient color. A renderer hands each Light to an
 * effect through SetEffect, together with the inverse world matrix of the object being drawn. The
 * whole list is written to and read from XML with XmlSerializer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

//for serialization
using System.Xml.Serialization;
//for I/O
using System.IO;
using System.Collections.Generic;

namespace BadAtomXNA
{
#region Light Structure
    /// <summary>
    /// Light structure defining position, radius, and color.
    /// </summary>
    public struct Light
    {
        public Vector3 position;
        public float radius;
        public Vector3 color;
        
        //simple constructor
        public Light(Vector3 lightPosition, float lightRadius, Vector3 lightColor)
        {
            position = lightPosition; radius = lightRadius; color = lightColor;
        }

        /// <summary>
        /// The position is moved into the drawn object's own space by worldInverse, and the radius
        /// goes in W, so the shader gets (x, y, z, radius) in one Vector4. A null parameter is
        /// skipped, so an effect that lacks either parameter can still be used.
        /// </summary>
        public void SetEffect(EffectParameter effectLightPosition, EffectParameter effectLightColor, Matrix worldInverse)
        {
            // Pass lighting parameters to shader
            Vector4 lightPositionAndRadius = new Vector4(Vector3.Transform(position, worldInverse), radius);
            if (effectLightPosition != null)
                effectLightPosition.SetValue(lightPositionAndRadius);
            if (effectLightColor != null)
                effectLightColor.SetValue(color);
        }
    }
#endregion

#region LightList Class
    //////////////////////////////////////////////////////////////////////////
    //LightList class to store array of lights and level ambient light
    public class LightList
        {
            //level ambient light color
            public Vector3 ambient = new Vector3(0.3f, 0.3f, 0.3f);
            //list to store levels lights
            public List<Light> lights = new List<Light>();           

            // Serialize to xml file
        public bool Save(string filename)
            {
                // File.Create overwrites any existing file; XmlSerializer writes the public fields
                // ambient and lights.
                Stream stream = System.IO.File.Create(filename);
                if(stream == null)
                    return false;
                XmlSerializer serializer = new XmlSerializer(typeof(LightList));
                serializer.Serialize(stream, this);
                serializer = null;
                stream.Close();
                stream = null;
                return true;
            }

            // Deserialize from xml file
        public static LightList Load(string filename)
            {
                Stream stream;
                try {
                    // Only a missing file is caught here; other open failures, such as a missing
                    // directory, reach the caller as exceptions.
                    stream = File.OpenRead(filename);
                }
                catch (FileNotFoundException ex) {
                    System.Console.WriteLine("LightList load error:" + ex.Message);
                    stream = null;
                }
                // A null result means the file was not found, so callers must check it before use.
                if (stream == null)
                    return null;
                XmlSerializer serializer = new XmlSerializer(typeof(LightList));
                LightList value;
                // The finally block closes the stream even when the XML is malformed; the
                // deserialization exception still reaches the caller.
                try { value = (LightList)serializer.Deserialize(stream); }
                finally { stream.Close(); }
                serializer = null;
                stream = null;
                return value;
            }
        }
#endregion
}
