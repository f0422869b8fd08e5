/*
 * Nested types used by CCourt's other parts: enums for camera and HUD modes, and holders for
 * markers, camera settings and views. They also include the statistics column entry (CourtColumn)
 * and the statistic array kept per set and side (BallState). CourtOverlay swaps a material's
 * texture in an undoable way, LogWriter converts to and from SaveStream, and ActionHook forwards
 * to a script delegate.
 */
using UnityEngine;

namespace n
{
    internal partial class CCourt
    {
        internal enum CameraMode
        {
            /// <summary>
            /// lg compares md with ib, so ie and ib select the main camera.
            /// </summary>
            ie = -1,
            ib = 0,
            id = 1
        }

        internal enum HudElement
        {
            jd,
            je,
            jf,
            jg,
            jh
        }

        internal enum MatchFormat
        {
        }

        internal enum ServeState
        {
        }

        internal enum n
        {
            jm,
            jn,
            jo,
            jp
        }

        internal class BallMarker2
        {
            internal CObject3D Target;
            internal float Radius;
            internal int Ticks;
            internal int Hits;
            internal bool IsActive;
            internal bool IsVisible;
        }

        internal class CameraSetup
        {
            internal float Angle;
            internal float Height;
            internal float Dist;
            internal float Focal;
            internal global::Direction Orientation = new global::Direction();

            internal void CopyFrom(CameraSetup other)
            {
                Angle = other.Angle;
                Height = other.Height;
                Dist = other.Dist;
                Focal = other.Focal;
                // Only the value is copied, so this setup keeps its own Direction instance rather
                // than sharing the other's.
                Orientation.Set(other.Orientation.Value);
            }
        }

        internal class CourtColumn
        {
            internal enum a
            {
                hq,
                hr,
                hs,
                ht
            }

            internal string Name;
            internal a Mode;
            internal global::ColumnKind Num;
            internal global::ColumnKind Other;
            internal bool Speed;

            /// <summary>
            /// The ints become ColumnKind values. Other defaults to 0 and may be -1, as
            /// StatReturnWon uses.
            /// </summary>
            internal CourtColumn(string name, a mode, int num, int other = 0, bool speed = false)
            {
                Name = name;
                Mode = mode;
                Num = (global::ColumnKind)num;
                Other = (global::ColumnKind)other;
                Speed = speed;
            }
        }

        internal class CourtOverlay
        {
            internal Material Material;
            internal Texture OriginalTexture;

            internal void Set(CObject3D obj, string stadiumName, string key, string folder = null)
            {
                // Restore runs first and puts back any earlier overlay, so an empty name or a
                // missing texture leaves the material at its original texture with nothing
                // remembered.
                Restore();
                if (obj == null || obj.Material == null)
                {
                    return;
                }
                string name = global::Telemetry.SaveStore.GetString(stadiumName, key, string.Empty);
                if (name.Length == 0)
                {
                    return;
                }
                // The path is Models/Textures/, then folder/ when one is given, then the name,
                // loaded through Resources.
                Texture2D texture = Resources.Load("Models/Textures/" + (folder != null ? folder + "/" : string.Empty) + name, typeof(Texture2D)) as Texture2D;
                if (texture == null)
                {
                    return;
                }
                Material = obj.Material;
                if (OriginalTexture == null)
                {
                    // The replaced texture is kept so that Restore can put it back on the same
                    // material.
                    OriginalTexture = Material.mainTexture;
                }
                Material.mainTexture = texture;
            }

            internal void Restore()
            {
                if (Material != null && OriginalTexture != null)
                {
                    Material.mainTexture = OriginalTexture;
                }
                Material = null;
                OriginalTexture = null;
            }
        }

        internal class LogWriter
        {
            internal global::SaveStream Stream;

            internal void fri(string text)
            {
                Stream.WriteText(text);
            }

            public static implicit operator LogWriter(global::SaveStream stream)
            {
                // Null converts to null in both directions, so a missing stream gives no writer.
                return stream == null ? null : new LogWriter { Stream = stream };
            }

            public static implicit operator global::SaveStream(LogWriter writer)
            {
                return writer?.Stream;
            }
        }

        internal class BallState
        {
            /// <summary>
            /// One entry per statistic: jc adds to indices 0, 1, 3 and 4, and the statistics
            /// columns also read 5 and 9.
            /// </summary>
            internal global::Fixed[] Values = new global::Fixed[35];

            internal void Reset4()
            {
                for (int i = 0; i < Values.Length; i++)
                {
                    Values[i] = (global::Fixed)0;
                }
            }

            internal void CopyFrom(BallState other)
            {
                System.Array.Copy(other.Values, Values, Values.Length);
            }

            internal string FormatRatio(float value, float total)
            {
                // With value 7 and total 9, 7*100/9 + 0.5 is about 78.3, giving "7/9 (78%)"; a
                // zero total drops the percentage.
                return total != 0f ? string.Format("{0}/{1} ({2}%)", value, total, (int)(value * 100f / total + 0.5f)) : string.Format("{0}/{1}", value, total);
            }

            internal void Export(string section, BallState other)
            {
                // Writes each entry under the keys Stat00 to Stat34, since D2 pads the index to
                // two digits.
                for (int i = 0; i < Values.Length; i++)
                {
                    global::Telemetry.SaveStore.SetDouble(section, "Stat" + i.ToString("D2"), (double)Values[i].ToFloat());
                }
            }
        }

        internal class CourtView
        {
            internal Vector2 Offset;
            internal bool Visible, Scaled, Centered;

            internal void fok(Vector2 offset, bool visible, bool scaled, bool centered)
            {
                Offset = offset;
                Visible = visible;
                Scaled = scaled;
                Centered = centered;
            }
        }

        internal class ActionHook
        {
            internal global::ResourceHandle.ParamList Params = new global::ResourceHandle.ParamList();
            internal System.Action<global::ResourceHandle.ParamList, bool> Script;

            internal void OnEnter(bool immediate)
            {
                // Script must be set before this call, since invoking a null delegate throws
                // NullReferenceException.
                Script(Params, immediate);
            }
        }

        internal class Counter2
        {
        }
    }
}
