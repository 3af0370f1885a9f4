/*
 * Pools any type with a parameterless constructor, creating instances with new T(). The hooks are
 * empty, so a reused object keeps whatever state it had when it was released.
 */
namespace DaltaFen.Recycling
{
   using UnityEngine;

   public class GenericRecycler<T> : ObjectRecycler<T> where T : new()
   {
      protected override void Activate(T obj)
      {
      }

      protected override T AllocateNew()
      {
         return new T();
      }

      protected override void Deactivate(T obj)
      {
      }

      protected override void Destroy(T obj)
      {
      }

      /// <summary>
      /// With no capacity limit, released objects stay pooled until DestroyAll is called.
      /// </summary>
      public GenericRecycler() : base(int.MaxValue)
      {
      }
   }
}
