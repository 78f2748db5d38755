/*
 * Adds spawn-specific state to AttackerSender: the owner id (-1 when the spawn has no owner),
 * scale, commands and look-at position. These values are reported at construction and again after
 * each Reactivate, and they go into every full snapshot.
 */
using Assets._Network.Codes;
using ExitGames.Client.Photon;

public class AttackingSpawnSender : Assets._Network.Sender.BasicEntity.AttackerSender
{
    private readonly AttackingSpawn spawn;

    public AttackingSpawnSender(AttackingSpawn spawn) : base(spawn)
    {
        this.spawn = spawn;
        SendInitValues();
    }

    private void SendInitValues()
    {
        OnPropertyChanged(EntityProperty.OwnerID, spawn.SpawnOwner != null ? spawn.SpawnOwner.Id : -1, true);
        OnPropertyChanged(EntityProperty.Scale, spawn.transform.localScale, true);
        OnPropertyChanged(EntityProperty.Commands, spawn.Commands, true);
        OnPropertyChanged(EntityProperty.LookAtPosition, spawn.LookAtPosition, true);
    }

    public override void Reactivate()
    {
        base.Reactivate();
        // Reports the values read at reactivation time, after the base sender has reactivated.
        SendInitValues();
    }

    public override void GetAllProperties(Hashtable toSendHashtable)
    {
        base.GetAllProperties(toSendHashtable);
        toSendHashtable[EntityProperty.OwnerID] = spawn.SpawnOwner != null ? spawn.SpawnOwner.Id : -1;
        toSendHashtable[EntityProperty.Scale] = spawn.transform.localScale;
        toSendHashtable[EntityProperty.Commands] = spawn.Commands;
        toSendHashtable[EntityProperty.LookAtPosition] = spawn.LookAtPosition;
    }
}
