using UnityEngine;

// The replay of the last point: each court step (nf) stores the players' places and poses and the ball in fixed-size
// frames of Stream; Start plays them back one step at a time (ne) until the last.
internal partial class ReplayState
{
    internal class InputCodec
    {
    }

    internal class FrameSnapshot
    {
    }

    internal class ReplayCheckpoint
    {
    }

    internal bool bjq;
    internal bool bjr;
    internal int bjp;
    internal int bjk;

    /// <summary>
    /// Bytes per recorded step: the ball plus, for each player with a soul, the transform and the
    /// poses. nf and ne both seek with it, so it must count exactly what they write and read.
    /// </summary>
    private int FrameSize()
    {
        int size = Point3.cnj();
        foreach (PlayerController p in CGameTe.Court.Players)
        {
            if (p.Car.Soul != SoulKind.None)
                size += ReplayState.TransformCodec.GetSize() + ReplayState.PoseCodec.GetSize(p);
        }
        return size;
    }

    // A new point: nothing recorded.
    internal void Reset()
    {
        this.bjk = 0;
        this.bjq = false;
        this.CurrentIndex = 0;
    }

    // Records the current step; a is unused by the callers' steps (false).
    internal void nf(bool a)
    {
        int size = this.FrameSize();
        // A step that would not fit in Stream is dropped, so a full buffer stops the recording and
        // keeps the steps already stored.
        if ((this.bjk + 1) * size > this.Stream.Buffer.Length)
        {
            return;
        }
        // Step n starts at n * size, so the set of players with a soul must not change between
        // recording and playback.
        this.Stream.SeekTo(this.bjk * size);
        foreach (PlayerController p in CGameTe.Court.Players)
        {
            if (p.Car.Soul == SoulKind.None)
                continue;
            ReplayState.TransformCodec.WriteTransform(this.Stream, p);
            ReplayState.PoseCodec.WritePoses(this.Stream, p);
        }
        // The ball comes after the players; ne reads in the same order.
        ReplayState.WritePosition(this.Stream, CGameTe.Court.Ball.cyr);
        this.bjk++;
    }

    // Starts the playback when a point was recorded.
    internal void Start()
    {
        // With no step recorded the playback never starts.
        this.bjq = this.bjk > 0;
        this.CurrentIndex = 0;
        this.PlaybackSpeed = 1f;
        this.bjp = 15;
    }

    // Plays the next recorded step; the replay ends after the last.
    internal void ne()
    {
        // Past the last step the playback ends and the ball gets back the hidden flag kept in bjr.
        if (this.CurrentIndex >= this.bjk)
        {
            this.bjq = false;
            this.bjp = 0;
            CGameTe.Court.Ball.m_Hidden = this.bjr;
            return;
        }
        this.Stream.SeekTo(this.CurrentIndex * this.FrameSize());
        foreach (PlayerController p in CGameTe.Court.Players)
        {
            if (p.Car.Soul == SoulKind.None)
                continue;
            ReplayState.TransformCodec.Load(this.Stream, p);
            ReplayState.PoseCodec.Load(this.Stream, p, -1f);
            p.ApplyTransform(-1, true);
        }
        CGameTe.Court.Ball.cyr = ReplayState.ReadPosition(this.Stream);
        this.CurrentIndex++;
    }

    internal static void WritePosition(ArchiveStream a, Point3 b)
    {
        // Each coordinate is the raw long of its Fixed, written as four 16-bit parts, lowest
        // first; ReadPosition joins them in the same order.
        for (int i = 0; i < 3; i++)
        {
            long raw = b[i].vu;
            for (int k = 0; k < 4; k++)
            {
                a.dpt((short)(raw >> 16 * k), 0, true);
            }
        }
    }

    internal static Point3 ReadPosition(ArchiveStream a)
    {
        Point3 result = new Point3();
        for (int i = 0; i < 3; i++)
        {
            long raw = 0;
            for (int k = 0; k < 4; k++)
            {
                // The ushort cast keeps a part such as 0xFFFF from sign-extending into the higher
                // bits.
                raw |= (long)(ushort)a.dpr(0, true) << 16 * k;
            }
            result[i] = new Fixed(raw);
        }
        return result;
    }

    internal static void WriteVector3(ArchiveStream a, Vector3 b, float c)
    {
        a.dpv(b, c, 0, true);
    }

    internal static Vector3 ReadVector3(ArchiveStream a, float b)
    {
        return a.dpw(b, 0, true);
    }

    internal static void WriteQuaternion(ArchiveStream a, Quaternion b)
    {
        a.dpx(b, 0, true);
    }

    internal static Quaternion ReadQuaternion(ArchiveStream a)
    {
        return a.dpy(0, true);
    }
}
internal partial class CGameTe
{
    // The replay of the last point.
    internal static ReplayState eya = new ReplayState();
}
