/*
 * Keeps released objects on a stack and hands them back out before allocating new ones, so a
 * subclass supplies only the allocate, activate, deactivate and destroy steps. GetNew pops a
 * pooled object or allocates one, activates it and records it as active. Release deactivates the
 * object, moves it back to the stack and then trims the stack to the desired capacity. DestroyAll
 * empties the pool and, when asked, also destroys every object still in use.
 */
namespace DaltaFen.Recycling
{
   using System.Collections.Generic;

   /// <summary>
   /// A general method for recycling objects.
   /// </summary>
   /// <typeparam name="T"></typeparam>
   public abstract class ObjectRecycler<T>
   {
      /// <summary>
      /// Released objects waiting for reuse; the most recently released one is handed out first.
      /// </summary>
      private Stack<T> pendingObjects = new Stack<T>();
      /// <summary>
      /// Holds the objects handed out by GetNew and not yet released.
      /// </summary>
      private List<T> activeObjects = new List<T>();
      /// <summary>
      /// Upper limit on idle pooled objects kept after each Release; objects in use do not count
      /// toward it.
      /// </summary>
      private int desiredMaxCapacity;

      public ObjectRecycler(int desiredMaxCapacity = int.MaxValue)
      {
         this.desiredMaxCapacity = desiredMaxCapacity;
      }

      public T GetNew()
      {
         T result;

         // Both branches activate the object, so a new object and a reused one reach the caller in
         // the same state.
         if(pendingObjects.Count == 0)
         {
            result = AllocateNew();
            Activate(result);
         }
         else
         {
            result = pendingObjects.Pop();
            Activate(result);
         }

         activeObjects.Add(result);

         return result;
      }



      public void Release(T obj)
      {
         Deactivate(obj);
         activeObjects.Remove(obj);
         pendingObjects.Push(obj);
         DestroyOverflowObjects();
      }

      /// <summary>
      /// With includeAlive false, objects still in use are left alone and stay listed as active.
      /// </summary>
      public void DestroyAll(bool includeAlive)
      {
         while(pendingObjects.Count > 0)
         {
            Destroy(pendingObjects.Pop());
         }

         if(includeAlive)
         {
            foreach(var obj in activeObjects)
            {
               Destroy(obj);
            }

            activeObjects.Clear();
         }
      }

      private void DestroyOverflowObjects()
      {
         if(pendingObjects.Count > desiredMaxCapacity)
         {
            // Example: with a capacity of 2 and 5 pooled objects, 3 are popped and destroyed, the
            // most recently released first.
            int objectsToTrim = pendingObjects.Count - desiredMaxCapacity;

            for(int i = 0; i < objectsToTrim; i++)
            {
               Destroy(pendingObjects.Pop());
            }
         }
      }

      protected abstract T AllocateNew();
      protected abstract void Activate(T obj);
      protected abstract void Deactivate(T obj);
      protected abstract void Destroy(T obj);
   }
}
