/*
 * Base for models that have a definition, a controller and a list of components; CleanUp passes
 * the call on to the controller.
 */
using System.Collections.Generic;
using raksha;

public abstract class BaseModel<D, C> where D : ProtoItem where C : IController
{
	public readonly List<IModelComponent> Components = new List<IModelComponent>();

	public D Definition { get; set; }
	public C Controller { get; set; }

	public void TickComponents(float deltaTime)
	{
		// Only components that implement ITickable are ticked, in list order.
		for (var i = 0; i < Components.Count; i++)
		{
			var component = Components[i];
			var tickable = component as ITickable;
			if (tickable != null)
			{
				tickable.Tick(deltaTime);
			}
		}
	}

	public virtual void CleanUp()
	{
		Controller.CleanUp();
	}
}
