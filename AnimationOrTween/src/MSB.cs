/*
 * Reads a binary MSB map file into arrays of models, events, points and parts, always in that
 * section order. Each section starts with a header string that must match its expected name,
 * followed by a count and a table of record offsets. For each non-zero offset the reader saves its
 * table position, jumps to the record, reads selected fields and returns. Entries with a zero
 * offset, an empty name or a zero first event word are dropped. Result arrays can therefore be
 * shorter than the file's tables, and their indices can differ from the table indices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Msb
{
    public Msb_Model[] Models
    {
        get; set;
    }
    public Msb_Event[] Events
    {
        get; set;
    }
    public Msb_Point[] Points
    {
        get; set;
    }
    public Msb_Parts[] Parts
    {
        get; set;
    }
    /// <summary>
    /// Opens the file read-only and parses it from position 0. A missing file is logged and returns
    /// null; header mismatches and other exceptions reach the caller.
    /// </summary>
    public static Msb FromFile(string filename)
    {
        Debug.Log(string.Format("Parsing {0}", filename));
        try
        {
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                return Msb.FromStream(stream);
            }
        }
        catch (FileNotFoundException)
        {
            Debug.LogError(string.Format("Msb: File not found: \"{0}\"", filename));
        }
        return null;
    }

    public static Msb FromStream(Stream stream)
    {
        // Record offsets in every section are added to this position, so an MSB embedded in a
        // larger stream parses like a standalone one.
        long rootPos = stream.Position;
        using (var wrapper = new NonClosingStreamWrapper(stream))
        using (BinaryReader br = new BinaryReader(wrapper))
        {
            Msb ret = new Msb();

            br.BaseStream.Seek(4, SeekOrigin.Current); // Skip size

            // A header mismatch throws before any entry of that section is read.
            string header = br.ReadStrFromAddress(rootPos);
            if (header != "MODEL_PARAM_ST")
                throw new Exception("Model section has invalid block header");

            // Models ----------------------------
            List<Msb_Model> models = new List<Msb_Model>();

            // Only modelCount is initialised here; modelOffset is assigned on each iteration. A
            // count of 0 or less reads no offsets.
            int modelOffset, modelCount = br.ReadInt32();
            for (int i = 0; i < modelCount; i++) // For every model
            {
                modelOffset = br.ReadInt32();

                if (modelOffset == 0) // Skip if 0-pointer
                    continue;

                // Saving and restoring this position around every record, including skipped ones,
                // keeps the next ReadInt32 on the offset table.
                long lastPos = br.BaseStream.Position;

                br.BaseStream.Position = rootPos + modelOffset; // Skip to model

                // The current position is passed as the base. Later string reads in the record use
                // the position at their own call time, not the record start.
                string name = br.ReadStrFromAddress(br.BaseStream.Position);

                // Models with empty names are dropped, so indices into Models can differ from
                // indices in the file's table.
                if (name == String.Empty)
                {
                    br.BaseStream.Position = lastPos; // Return to Array
                    continue;
                }

                Msb_Model model = new Msb_Model();  // This is the instance we are currently writing to, 
                                                    // this will later be stored in a list along with all the others

                model.Name = name;

                model.Type = br.ReadInt32();

                br.BaseStream.Seek(4, SeekOrigin.Current); // Skip instance Haspoint

                model.Filename = br.ReadStrFromAddress(br.BaseStream.Position);

                br.BaseStream.Seek(4, SeekOrigin.Current); // Skip SibPath

                models.Add(model);

                br.BaseStream.Position = lastPos; // Return to Array
            }

            // Reading continues from the end of the model offset table, where the event section
            // header is expected.
            ret.Models = models.ToArray();

            // Events ----------------------------
            header = br.ReadStrFromAddress(rootPos);
            if (header != "EVENT_PARAM_ST")
                throw new Exception("Event section has invalid block header");

            List<Msb_Event> events = new List<Msb_Event>();

            int eventOffset, eventCount = br.ReadInt32();
            for (int i = 0; i < eventCount; i++) // For every event
            {
                eventOffset = br.ReadInt32();

                if (eventOffset == 0) // Skip if 0-pointer
                    continue;

                long lastPos = br.BaseStream.Position;

                br.BaseStream.Position = rootPos + eventOffset; // Skip to event

                // The op1 and op2 offsets below are added to this record start, not to rootPos.
                long eventPos = br.BaseStream.Position;

                // Read vanilla tag thing
                int magic = br.ReadInt32();
                // A zero first word drops the event. Otherwise the reader steps back 4 bytes so
                // the same word serves as the name reference.
                if (magic == 0) // Skip if problematic
                {
                    br.BaseStream.Position = lastPos; // Return to Array
                    continue;
                }
                br.BaseStream.Position -= 4;
                string name = br.ReadShiftJisStrFromAddress(br.BaseStream.Position);

                Msb_Event evt = new Msb_Event();

                evt.Name = name;

                br.ReadInt32();                                                         // Skip Event type

                // The second of the three type words sets the enum value and the op2 size; the
                // first and third are read and discarded.
                int type = br.ReadInt32();                                              // Get Type from struct

                // Values outside the named members keep their number after the cast.
                evt.Type = (Msb_Event.EventType)type;  // Parse Event Type

                br.ReadInt32();                                                         // Skip Event type AGAIN

                int op1Offset = br.ReadInt32();                                         // Get op1Offset + move to that address
                long lastPos2 = br.BaseStream.Position;
                br.BaseStream.Position = eventPos + op1Offset;

                evt.Op1Element0 = br.ReadInt32();
                evt.PointIndex = br.ReadInt32();
                evt.Op1Element2 = br.ReadInt32();
                evt.Op1Element3 = br.ReadInt32();

                br.BaseStream.Position = lastPos2;

                int op2Offset = br.ReadInt32();
                long lastPos3 = br.BaseStream.Position;

                int op2Count = 0;

                // Number of 32-bit op2 values per type: for example, type 3 reads 16 values (64
                // bytes) and type 5 reads 64. Any type not listed here, such as 12, gives an empty
                // array.
                switch (type)
                {
                    case (int)Msb_Event.EventType.PointLight:
                    case (int)Msb_Event.EventType.Particles:
                        op2Count = 1;
                        break;
                    case (int)Msb_Event.EventType.Audio:
                    case 6:
                        op2Count = 2;
                        break;
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        op2Count = 4;
                        break;
                    case 11:
                        op2Count = 8;
                        break;
                    case 4:
                        op2Count = 13;
                        break;
                    case 3:
                        op2Count = 16;
                        break;
                    case 5:
                        op2Count = 0x40;
                        break;
                }

                br.BaseStream.Position = eventPos + op2Offset;

                evt.Op2Elements = new int[op2Count];
                for (int j = 0; j < op2Count; j++)
                {
                    evt.Op2Elements[j] = br.ReadInt32();
                }

                br.BaseStream.Position = lastPos3;

                br.BaseStream.Seek(4, SeekOrigin.Current);                             // Skip Reverb Type

                events.Add(evt);
                br.BaseStream.Position = lastPos;   // Return to Array
            }

            ret.Events = events.ToArray();

            // Points ----------------------------
            header = br.ReadStrFromAddress(rootPos);
            if (header != "POINT_PARAM_ST")
                throw new Exception("Point section has invalid block header");

            List<Msb_Point> points = new List<Msb_Point>();

            int pointOffset, pointCount = br.ReadInt32();
            for (int i = 0; i < pointCount; i++) // For every point
            {
                pointOffset = br.ReadInt32();

                if (pointOffset == 0) // Skip if 0-pointer
                    continue;

                long lastPos = br.BaseStream.Position;

                br.BaseStream.Position = rootPos + pointOffset; // Skip to point

                // Point names use the Shift-JIS reader, like event names; model and part names use
                // ReadStrFromAddress.
                string name = br.ReadShiftJisStrFromAddress(br.BaseStream.Position);

                if (name == String.Empty) // Skip unnamed points
                {
                    br.BaseStream.Position = lastPos; // Return to Array
                    continue;
                }

                Msb_Point point = new Msb_Point();  // This is the instance we are currently writing to, 
                                                    // this will later be stored in a list along with all the others

                point.Name = name;

                br.BaseStream.Seek(12, SeekOrigin.Current); // Skip flags, type and shape data offset
                point.Pos = br.ReadVector3();

                br.BaseStream.Seek(0x20, SeekOrigin.Current); // skip rot, actid and shape parameters

                points.Add(point);

                br.BaseStream.Position = lastPos; // Return to Array
            }

            ret.Points = points.ToArray();

            // Parts ----------------------------
            header = br.ReadStrFromAddress(rootPos);
            if (header != "PARTS_PARAM_ST")
                throw new Exception("Parts section has invalid block header");

            List<Msb_Parts> parts = new List<Msb_Parts>();

            int partOffset, partCount = br.ReadInt32();
            for (int i = 0; i < partCount; i++) // For every part
            {
                partOffset = br.ReadInt32();

                if (partOffset == 0) // Skip if 0-pointer
                    continue;

                long lastPos = br.BaseStream.Position;

                br.BaseStream.Position = rootPos + partOffset; // Skip to part

                string name = br.ReadStrFromAddress(br.BaseStream.Position);

                if (name == String.Empty) // Skip unnamed parts
                {
                    br.BaseStream.Position = lastPos; // Return to Array
                    continue;
                }

                Msb_Parts part = new Msb_Parts();  // This is the instance we are currently writing to, 
                                                    // this will later be stored in a list along with all the others

                part.Name = name;
                // Type values without a named member, such as 3, are kept as plain numbers.
                part.Type = (Msb_Parts.MsbPartType)br.ReadInt32();

                br.BaseStream.Seek(4, SeekOrigin.Current); // Part Pointer

                // Stored as read; it is not remapped for models dropped earlier.
                part.ModelIndex = br.ReadInt32();

                br.BaseStream.Seek(4, SeekOrigin.Current); // Skip Sib Path  

                part.Translation = br.ReadVector3();
                part.Euler = br.ReadVector3();
                part.Scale = br.ReadVector3();

                parts.Add(part);

                br.BaseStream.Position = lastPos; // Return to Array
            }

            ret.Parts = parts.ToArray();

            return ret;
        }
    }
}
public class Msb_Model
{
    public string Name;
    public int Type;
    public string Filename;
}
/// <summary>
/// The four Op1 fields come from the event's op1 block, with the second kept as PointIndex. The
/// length of Op2Elements depends on the type number, as set in FromStream.
/// </summary>
public class Msb_Event
{
    public string Name;
    public EventType Type;
    public int Op1Element0, PointIndex, Op1Element2, Op1Element3;
    public int[] Op2Elements;
    /// <summary>
    /// Only types 0, 1 and 2 are named. FromStream also handles type numbers 3 to 11 and stores
    /// them as unnamed values.
    /// </summary>
    public enum EventType : int
    {
        PointLight = 0,
        Audio, //reverb
        Particles,
    }
}
public class Msb_Point
{
    public string Name;
    public Vector3 Pos;
}
/// <summary>
/// Name, ModelIndex and the transform fields are internal, so only code in the same assembly can
/// read them.
/// </summary>
public class Msb_Parts
{
    internal string Name;
    public MsbPartType Type;
    internal int ModelIndex;
    internal Vector3 Translation, Euler, Scale;

    public enum MsbPartType : int
    {
        MapPiece = 0,
        Objects = 1,
        Entities = 2,
        Unknown_0x4 = 4,
        CollisionData = 5,
    }
}
