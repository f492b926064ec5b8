/// <summary>
/// A part of a gameplay model (its runner, health, buffs, weapons, charger...), held in the model's Components
/// and ticked with it when it is also ITickable
/// </summary>
public interface IModelComponent
{
}
