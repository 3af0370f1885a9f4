/*
 * Holds the GameObjects and component fields a test tracks and lets predicates and commands read
 * them. Each field is found by reflection once, when it is tracked, and its value is read again on
 * every query, so results show the component's current value. Fields that cannot be found are kept
 * as error strings that the builder reports.
 */
namespace DaltaFen.Testing
{
   using System;
   using System.Collections.Generic;
   using System.Reflection;
   using UnityEngine;

   using Object = UnityEngine.Object;

   /// <summary>
   /// A wrapper for data needed to run and evaluate a test
   /// </summary>
   public class IntegratedTestData
   {
      List<GameObject> gameobjects = new List<GameObject>();
      List<TrackedProperty> trackedProperties = new List<TrackedProperty>();
      List<string> trackedPropertyErrors = new List<string>();

      /// <summary>
      /// Pairs a component with a field found on it and the tracking name tests use to read it.
      /// </summary>
      struct TrackedProperty
      {
         public MonoBehaviour Behaviour;
         public FieldInfo FieldInfo;
         public string Name;
      }

      /// <summary>
      /// Get a previously tracked gameobject
      /// </summary>
      /// <param name="name"></param>
      /// <returns></returns>
      public GameObject GetGameobject(string name)
      {
         // The first tracked object with the given name wins, so later ones with the same name
         // cannot be reached; null is returned when none match.
         foreach(var go in gameobjects)
         {
            if(go.name == name)
               return go;
         }

         return null;
      }

      /// <summary>
      /// A null result means either the tracking name is unknown or the field currently holds null.
      /// </summary>
      public object GetTrackedPropertyValue(string trackingName)
      {
         foreach(var tp in trackedProperties)
         {
            if(tp.Name == trackingName)
               return tp.FieldInfo.GetValue(tp.Behaviour);            
         }

         return null;
      }

      public Dictionary<string, object> GetAllTrackedPropertyValues()
      {
         Dictionary<string, object> output = new Dictionary<string, object>();

         foreach(var tp in trackedProperties)
         {
            // Assigning through the indexer means a repeated tracking name keeps the later field's
            // value instead of throwing.
            output[tp.Name] = tp.FieldInfo.GetValue(tp.Behaviour);
         }

         return output;
      }

      // Threaded through the builder
      internal void AddGameobject(GameObject gameobject)
      {
         gameobjects.Add(gameobject);
      }

      internal void AddTrackedProperty(MonoBehaviour behaviour, string propertyName, string trackingName)
      {
         // Only instance fields of any visibility are searched; C# properties are not.
         var fieldInfo = behaviour.GetType().GetField(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

         if(fieldInfo != null)
            trackedProperties.Add(new TrackedProperty()
               {
                  Behaviour = behaviour,
                  FieldInfo = fieldInfo,
                  Name = trackingName
               });
         else
            trackedPropertyErrors.Add(string.Format("Cannot find property '" +propertyName+"' on component '"+behaviour.GetType().Name+"'"));
      }      

      internal IEnumerable<string> GetTrackedPropertyErrors()
      {
         return trackedPropertyErrors;
      }
   }
}
