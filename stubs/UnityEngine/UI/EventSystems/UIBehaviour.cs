// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>
        /// True while the component is enabled on an active GameObject.
        /// </summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
