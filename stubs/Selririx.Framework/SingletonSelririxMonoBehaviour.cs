// Replacement for the maker's framework (Selririx.Framework.SingletonSelririxMonoBehaviour<T>): the scene's single instance of T; callers reach it as SceneSelririxMonoBehaviour<T>.Instance.
using UnityEngine;

namespace Selririx.Framework
{
	public class SingletonSelririxMonoBehaviour<T> : SceneSelririxMonoBehaviour<T> where T : MonoBehaviour
	{
	}
}
