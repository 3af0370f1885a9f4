using System;
using System.Collections.Generic;
using DaltaFen.Recycling;

/// <summary>
/// One pool per MovementCommand type, so a command object is reused instead of allocated for
/// every input. Released commands keep their state.
/// </summary>
public class MovementCommandRecycler
{
    private Dictionary<Type, CommandPool> pools = new Dictionary<Type, CommandPool>();

    /// <summary>
    /// A pooled command of type T, or a new one (through its parameterless constructor) when the
    /// pool is empty.
    /// </summary>
    public T GetNew<T>() where T : MovementCommand
    {
        return (T)GetPool(typeof(T)).GetNew();
    }

    /// <summary>
    /// Returns the command to the pool of its own type.
    /// </summary>
    public void Release(MovementCommand command)
    {
        GetPool(command.GetType()).Release(command);
    }

    private CommandPool GetPool(Type commandType)
    {
        CommandPool pool;
        if (!pools.TryGetValue(commandType, out pool))
        {
            pool = new CommandPool(commandType);
            pools.Add(commandType, pool);
        }
        return pool;
    }

    private class CommandPool : ObjectRecycler<MovementCommand>
    {
        private readonly Type commandType;

        public CommandPool(Type commandType)
        {
            this.commandType = commandType;
        }

        protected override MovementCommand AllocateNew()
        {
            return (MovementCommand)Activator.CreateInstance(commandType);
        }

        protected override void Activate(MovementCommand obj)
        {
        }

        protected override void Deactivate(MovementCommand obj)
        {
        }

        protected override void Destroy(MovementCommand obj)
        {
        }
    }
}
