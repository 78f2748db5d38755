namespace Assets._Network.Codes
{
    /// <summary>The keys of a hero command's table (Pos also carries the map position to move to).</summary>
    public enum CommandKey : byte
    {
        Action = 0,
        EntityId = 1,
        TargetId = 2,
        Pos = 3,
        TargetEntityType = 4,
        SkillId = 5,
        SkillLevel = 6,
        Angle = 7,
        StartPos = 8,
        EndPos = 9,
        PointsArray = 10
    }
}
