/*
 * Pools instances of one prefab, optionally placed under a parent transform. New instances come
 * from PrefabHelper.Instantiate; each handout re-positions and activates the object, release only
 * deactivates it, and destruction goes through Unity's Object.Destroy.
 */
namespace DaltaFen.Recycling
{
   using UnityEngine;

   using DaltaFen.Helper;

   public class PrefabRecycler : ObjectRecycler<GameObject>
   {
      private GameObject prefab;
      private Transform parent;

      public PrefabRecycler(GameObject prefab, Transform parent = null, int desiredMaxCapacity = int.MaxValue) : base(desiredMaxCapacity)
      {
         this.prefab = prefab;    
         this.parent = parent;
      }

      protected override void Activate(GameObject obj)
      {
         // With a parent, the object is moved back under it at its local origin; without one, it
         // is placed at the world origin but keeps whatever parent it already has.
         if(parent != null)
         {
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector3.zero;
         }
         else
         {
            obj.transform.position = Vector3.zero;
         }

         obj.SetActive(true);
      }

      protected override GameObject AllocateNew()
      {
         var go = PrefabHelper.Instantiate(prefab);

         // Parenting here as well as in Activate means a fresh instance is already under the
         // parent before Activate positions it.
         if(parent != null)
         {
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
         }

         return go;
      }

      protected override void Deactivate(GameObject obj)
      {
         obj.SetActive(false);
      }

      protected override void Destroy(GameObject obj)
      {
         Object.Destroy(obj);
      }
   }
}
