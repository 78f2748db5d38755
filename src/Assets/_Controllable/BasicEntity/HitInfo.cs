namespace Assets._Controllable.BasicEntity
{
    /// <summary>A hero that hit a victim shortly before its death (an assister of the kill).</summary>
    public class HitInfo
    {
        public IHeroControllable Attacker;
    }
}
