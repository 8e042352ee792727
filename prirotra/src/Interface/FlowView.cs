/*
 * Saves and restores a node view: its savable child controls are written as a count followed by
 * each control, then the links between boxes as a count followed by four shorts per link (box,
 * port, box, port). Loading rebuilds the children first, so the box IDs read afterwards resolve by
 * index into those children, and then reconnects each port pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Interface
{
    public class FlowView : Control, ISavable
    {
        /// <summary>
        /// Scratch list reused by Save; it is cleared and refilled from every FlowBox child each
        /// time, so it holds only the links found by the last save.
        /// </summary>
        List<FlowConnection> connections;

        public FlowView() : base()
        {
        }

        /// <summary>
        /// Returns a delegate that builds a FlowView from a reader; the layout it reads is the one
        /// Save writes after the root ID.
        /// </summary>
        public static ISavableCtor GetConstructor()
        {
            return (msg) => new FlowView(msg);
        }

        public FlowView(BinaryReader msg)
        {
            int count;
            count = msg.ReadInt16();
            for (int i = 0; i < count; i++)
            {
                Add(Savable.Load(msg) as Control);
            }

            //Link points
            short boxa_id, porta_id, boxb_id, portb_id;
            FlowBox boxa, boxb;
            count = msg.ReadInt16();
            for (int i = 0; i < count; i++)
            {
                boxa = getBoxByID(boxa_id = msg.ReadInt16());
                porta_id = msg.ReadInt16();
                boxb = getBoxByID(boxb_id = msg.ReadInt16());
                portb_id = msg.ReadInt16();
                // A failed connection aborts the whole load with an exception instead of leaving a
                // partly linked view.
                if (!boxa.ConnectByID(porta_id, boxb, portb_id))
                {
                    throw new Exception("Problem connecting ports from stream!");
                }
            }
        }

        public override void Save(BinaryWriter msg)
        {
           // write root
            Savable.WriteID(this, msg);

            // count children
            int count = 0;
            foreach (Control c in this)
            {
                if (c is ISavable && (c as ISavable).IsSavable())
                    count++;
            }

            // write all controls
            msg.Write((short)count);
            foreach (Control c in this)
            {
                if (c is ISavable && (c as ISavable).IsSavable())
                    (c as ISavable).Save(msg);
            }

            // gather all connections
            if (connections == null)
                connections = new List<FlowConnection>();
            else
                connections.Clear();
            foreach (Control c in this)
                if (c is FlowBox)
                    (c as FlowBox).AddConnections(ref connections);

            // write all connections
            short boxa, porta, boxb, portb;
            msg.Write((short)connections.Count);
            foreach (FlowConnection fc in connections)
            {
                // IDs count only the saved children before a box, so they match the load order.
                msg.Write(boxa = getBoxID(fc.ParentA.TopFlowParent));
                msg.Write(porta = fc.ParentA.TopFlowParent.GetPortID(fc.ParentA));
                msg.Write(boxb = getBoxID(fc.ParentB.TopFlowParent));
                msg.Write(portb = fc.ParentB.TopFlowParent.GetPortID(fc.ParentB));
                // getBoxID returns -1 when the box is not a child of this view, and a negative
                // port ID is treated the same way; the throw comes after all four values are
                // already written.
                if (boxa < 0 || porta < 0 || boxb < 0 || portb < 0)
                    throw new Exception("Link ID error!");
            }
        }

        /// <summary>
        /// Counts only savable children that come before b; for children [savable A, unsavable B,
        /// savable C], C gets ID 1.
        /// </summary>
        short getBoxID(FlowBox b)
        {
            short id = 0;
            for (int i = 0; i < ChildrenCount; i++)
            {
                if (this[i] == b)
                    return id;
                if (Savable.CanSave(this[i]))
                    id++;
            }
            return -1;
        }

        FlowBox getBoxByID(short id)
        {
            return this[id] as FlowBox;
        }
    }
}
