// Stand-in for HorizontalScrollSnap of the Unity UI Extensions (UnityEngine.UI.Extensions): the
// paged scroll view of the instructions, without drawing.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int CurrentPage;

        /// <summary>Back to the first page.</summary>
        public void ResetScreen() { CurrentPage = 0; }
    }
}
