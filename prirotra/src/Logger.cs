#region using
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
#if PC
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
#endif
#endregion

namespace prirotra
{
    public static class Logger
    {
        #region types and classes
        public class Component: GComponent
        {
            #region fields
            Microsoft.Xna.Framework.Graphics.SpriteBatch sb;
            #endregion
            #region ctor
            public Component(GameBase game) : base(game)
            {
                sb = new Microsoft.Xna.Framework.Graphics.SpriteBatch(game.GraphicsDevice);
            }

            public override void DrawFinal()
            {
                if(Visible)
                {
                    if(!DrawWithWard || (DrawWithWard && Ward.Visible))
                    {
                        sb.Begin();
                        drawPos = new Vector2(Screen.Width - 400, 10);
                        drawStr("Logger:");
                        for(int i = entries.Count - 1; i >= Math.Max(0, entries.Count - DrawCount); i--)
                        {
                            drawStr(entries[i].Message);
                        }
                        sb.End();
                    }
                }
                base.DrawFinal();
            }
            
            Vector2 drawPos;
            void drawStr(string str)
            {
                sb.DrawString(Ward.Font, str, new Vector2(drawPos.X + 1, drawPos.Y + 1), Microsoft.Xna.Framework.Color.Black);
                sb.DrawString(Ward.Font, str, drawPos, Microsoft.Xna.Framework.Color.White);
                drawPos.Y += 15;
            }
            #endregion
        }
        #region internal
        class Owner
        {
            public object Sender
            {
                get;
                private set;
            }
            public List<Entry> Entries = new List<Entry>();

            public Owner(object sender)
            {
                Sender = sender;
            }
        }

        class Entry
        {
            public string Message
            {
                get;
                private set;
            }
            public Owner Owner
            {
                get;
                private set;
            }
            public DateTime Time
            {
                get;
                private set;
            }
            public Type Type
            {
                get;
                private set;
            }
            public EventType EventType
            {
                get;
                private set;
            }

            public Entry(string msg, Owner owner, Type type, EventType eventType)
            {
                Time = DateTime.Now;
                Message = msg;
                Owner = owner;
                Type = type;
                EventType = eventType;
            }

            public override string ToString()
            {
                return Message;
            }
        }
        #endregion
        #endregion
        #region properties, events, delegates
        public enum EventType
        {
            Default,
            NetworkConnection,
            NetworkEvent,
            IO,
            Thread
        }
        enum Type
        {
            Event,
            Warning,
            Error
        }

        public static bool DrawWithWard
        {
            get;
            set;
        } = true;
        public static bool Visible
        {
            get;
            set;
        } = true;
        public static int Limit
        {
            get;
            set;
        } = 5000;
        public static int DrawCount
        {
            get;
            set;
        } = 30;
        #endregion
        #region internal
        private static Dictionary<object, Owner> owners = new Dictionary<object, Owner>();
        private static List<Entry> entries = new List<Entry>();
        private static List<char> invalidChars = new List<char>();
        #endregion
        #region methods
        public static void Event(string message, object sender = null, EventType type = EventType.Default)
        {
            log(message, sender, Type.Event, type);
        }
        public static void Warning(string message, object sender = null)
        {
            log(message, sender, Type.Warning);
        }
        public static void Error(string message, Exception e = null, object sender = null, bool crash = true)
        {
            log(message, sender, Type.Error);
        }
        static void log(string msg, object sender, Type type, EventType etype = EventType.Default)
        {
            Owner o = null;
            if(sender != null)
            {
                if(!owners.TryGetValue(sender, out o))
                {
                    owners[sender] = o = new Owner(sender);
                }
            }
            if(Ward.Font != null)
            {
                for(int i = 0; i < msg.Length; i++)
                {
                    if(!Ward.Font.Characters.Contains(msg[i]))
                    {
                        invalidChars.Add(msg[i]);
                        msg = msg.Replace(msg[i].ToString(), "");
                        i--;
                    }
                }
            }
            Entry e = new Entry(msg, o, type, etype);
            entries.Add(e);
            if(o != null)
            {
                o.Entries.Add(e);
            }
            if(entries.Count > Limit)
            {
                entries.RemoveAt(0);
            }
        }
        #endregion
    }
}
