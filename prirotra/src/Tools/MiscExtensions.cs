using Microsoft.Xna.Framework.Graphics;
using System;
using System.Net;

namespace prirotra.Tools
{
    public static class MiscExtensions
    {
        /// <summary>
        /// Copies a sampler, including name and tag
        /// </summary>
        public static SamplerState Copy(this SamplerState sampler, int newMaxAnistrophy = -1)
        {
            // Only the settings listed below are copied. Any SamplerState property not listed
            // keeps its default.
            SamplerState copy = new SamplerState();

            //copy the contents
            copy.AddressU = sampler.AddressU;
            copy.AddressW = sampler.AddressW;
            copy.AddressV = sampler.AddressV;
            copy.Filter = sampler.Filter;
            // The value -1 means "keep the source's anisotropy". Any other value replaces it.
            if (newMaxAnistrophy == -1)
                copy.MaxAnisotropy = sampler.MaxAnisotropy;
            else
                copy.MaxAnisotropy = newMaxAnistrophy;

            copy.MaxMipLevel = sampler.MaxMipLevel;
            copy.MipMapLevelOfDetailBias = sampler.MipMapLevelOfDetailBias;
            copy.Name = sampler.Name;
            copy.Tag = sampler.Tag;

            return copy;
        }

        /// <summary>
        /// Returns false when str (or a null str) does not parse as an address with an optional port.
        /// </summary>
        public static bool TryParseIPEndPoint(this string str, out IPEndPoint ip, int defaultPort = 0)
        {
            try
            {
                // Splitting on ':' breaks IPv6 addresses, because only the first segment is taken
                // as the address. Any segments after the port are ignored.
                string[] stringarray = str.Split(':');
                IPAddress ADDRESS;
                if (!IPAddress.TryParse(stringarray[0], out ADDRESS))
                    throw new Exception("Error reading IP part of string");

                if (stringarray.Length == 1)
                {
                    ip = new IPEndPoint(ADDRESS, defaultPort);
                    return true;
                }

                int port;
                if (!int.TryParse(stringarray[1], out port))
                    throw new Exception("Error parsing port part of string");

                // A port outside 0-65535 makes the IPEndPoint constructor throw, which the catch
                // turns into false.
                ip = new IPEndPoint(ADDRESS, port);
                return true;
            }
            catch (Exception)
            {
                ip = null;
                return false;
            }
        }

        /// <summary>
        /// Returns true if 'point' is in this viewport
        /// </summary>
        public static bool Contains(this Viewport v, Point2 point)
        {
            // Half-open on both axes: the left and top edges are inside, the right and bottom
            // edges are outside.
            return v.X <= point.X && point.X < v.X + v.Width && v.Y <= point.Y && point.Y < v.Y + v.Height;
        }

        public static bool Contains(this Viewport v, int x, int y)
        {
            return v.X <= x && x < v.X + v.Width && v.Y <= y && y < v.Y + v.Height;
        }
    }
}
