// Stand-in for Unity's UI package and the outside ScrollSnap script: plain components that hold what the game sets.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class ScrollSnap : MonoBehaviour
    {
        public int CurrentPage;

        public void MoveToIndex(int index)
        {
            CurrentPage = index;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// At the start of the next frame the scene's objects are destroyed and the host's builder for this index runs.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.pendingScene = sceneBuildIndex;
        }
    }
}
