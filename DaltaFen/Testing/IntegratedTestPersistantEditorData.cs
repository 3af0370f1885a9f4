/*
 * A ScriptableObject of serialized run settings: starting scene path, automation type, next test
 * to run, current scene index, single-scene flag and running group name. Each is a plain get/set
 * property with no checks.
 */
namespace DaltaFen.Testing
{
   using UnityEngine;

   public class IntegratedTestPersistantEditorData : ScriptableObject
   {
      [SerializeField] string startingScenePath;
      /// <summary>
      /// Defaults to Editor automation.
      /// </summary>
      [SerializeField] IntegratedTestAutomationType automationType = IntegratedTestAutomationType.Editor;
      [SerializeField] IntegratedTest nextRunTest;      
      [SerializeField] int currentSceneIndex;
      [SerializeField] bool singleSceneOnly;
      [SerializeField] string runningGroupName;

      public string StartingScenePath{ get { return startingScenePath; } set { startingScenePath = value; } }
      public IntegratedTestAutomationType AutomationType { get { return automationType; } set { automationType = value; } }
      public IntegratedTest NextRunTest { get { return nextRunTest; } set { nextRunTest = value; } }
      public int CurrentSceneIndex { get { return currentSceneIndex; }  set { currentSceneIndex = value; } }
      public bool SingleSceneOnly { get { return singleSceneOnly; } set { singleSceneOnly = value; } }
      public string RunningGroupName { get { return runningGroupName; } set { runningGroupName = value; } }
   }
}
