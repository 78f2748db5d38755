namespace Assets._Controllable.BasicEntity
{
    /// <summary>The shop of a base, where heroes buy items.</summary>
    public class VendorEntity : Entity
    {
        protected override void Awake()
        {
            entityType = EType.Vendor;
            isTargetable = false;
            base.Awake();
        }
    }
}
