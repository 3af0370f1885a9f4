/*
 * Pools arrays of one fixed length, allocated at the size passed to the constructor. The activate,
 * deactivate and destroy hooks are empty, so a reused array still holds the values it had when it
 * was released.
 */
namespace DaltaFen.Recycling
{
   using UnityEngine;

   public class ArrayRecycler<T> : ObjectRecycler<T[]>
   {
      private int size;

      /// <summary>
      /// A capacity of int.MaxValue means released arrays are never trimmed from the pool.
      /// </summary>
      public ArrayRecycler(int size) : base(int.MaxValue)
      {
         this.size = size;
      }

      protected override void Activate(T[] obj)
      {
      }

      protected override T[] AllocateNew()
      {
         return new T[size];
      }

      protected override void Deactivate(T[] obj)
      {         
      }

      protected override void Destroy(T[] obj)
      {
      }
   }
}
