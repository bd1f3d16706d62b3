/*
 * Declares an empty Unity component that adds no behaviour when attached.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Editor.Runtime.Scripts.Requester
{
    public class InfoRequester : MonoBehaviour
    {
    }
}
