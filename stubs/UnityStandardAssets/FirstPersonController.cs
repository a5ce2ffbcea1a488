/*
 * Stand-in for the FirstPersonController of Unity's Standard Assets (not rebuilt): a Behaviour that
 * the dialogue trigger turns off and on, and nothing more.
 */
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class FirstPersonController : MonoBehaviour
    {
    }
}
