internal partial class AnimationTrack
{
    // Advances the animation by a (one step when zero) at the clip's speed; Finished at the end of a clip that doesn't wrap.
    internal ActorResult Step(n.CAnim3D[] a, Fixed b = default(Fixed), AnimState c = AnimState.Default)
    {
        if (this.Anim == AnimState.None)
        {
            return ActorResult.Interrupted;
        }
        n.CAnim3D clip = a[(int)this.Anim - (int)c];
        this.Delay += ((bool)b ? b : CGameTe.eyq) * clip.Speed;
        if (MathUtil.cwo(this.Delay) < clip.FrameDuration)
        {
            return ActorResult.Running;
        }
        if (clip.Wrap)
        {
            this.Delay -= clip.FrameDuration * MathUtil.cxb(this.Delay);
            return ActorResult.Running;
        }
        return ActorResult.Finished;
    }
}
