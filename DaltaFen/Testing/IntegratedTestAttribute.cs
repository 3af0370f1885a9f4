/*
 * Marks a test method and carries its name, group and scene paths. Every constructor leaves
 * ScenePaths non-null: a null array or a null or empty single path becomes an empty array.
 * LoadScenesAsSeperateTests can only be set through the array constructor and is false otherwise.
 */
namespace DaltaFen.Testing
{
   using System;

   /// <summary>
   /// One attribute per method, and it is not inherited by overriding methods.
   /// </summary>
   [AttributeUsage(validOn:AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
   public class IntegratedTestAttribute : Attribute
   {
      public string TestName{ get; private set; }
      public string TestGroup { get; private set; }
      public string[] ScenePaths { get; private set; }
      public bool LoadScenesAsSeperateTests { get; private set; }

      public IntegratedTestAttribute(string testName, string testGroup)
      {
         TestName = testName;
         TestGroup = testGroup;
         ScenePaths = new string[0];
      }

      public IntegratedTestAttribute(string testName, string testGroup, string scenePath)
      {
         TestName = testName;
         TestGroup = testGroup;

         if(string.IsNullOrEmpty(scenePath))
            ScenePaths = new string[0];
         else      
            ScenePaths = new string[]{ scenePath }; 
      }

      public IntegratedTestAttribute(string testName, string testGroup, string[] scenePaths, bool loadScenesAsSeperateTests = false)
      {
         TestName = testName;
         TestGroup = testGroup;         
         LoadScenesAsSeperateTests = loadScenesAsSeperateTests;

         if(scenePaths != null)
            ScenePaths = scenePaths;
         else
            ScenePaths = new string[0];
      }

     
   }
}
