/*
 * Event responder that loads the scene named in sceneName when its Action runs, listed under the
 * menu path "Game Control/Load Scene". ToString shows a placeholder while no name is set.
 */
using UnityEngine;

namespace DaltaFen.Events.EventResponders
{
    public class LoadScene : EventResponder
    {
        [SerializeField]
        [Tooltip("The name of the new scene to load")]
        private string sceneName = string.Empty;

        public override string MenuItem { get { return "Game Control/Load Scene"; } }

        public override void Action()
        {
            Helper.SceneUtilities.LoadScene(sceneName);
        }

        public override string ToString()
        {
            return "Load scene: " + (string.IsNullOrEmpty(sceneName) ? "<scene not set>" : sceneName);
        }
    }
}
