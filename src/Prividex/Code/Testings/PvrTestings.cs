/*
 * Starts the same remote sequence playing on every object in the Inspector-assigned list, one
 * frame after startup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using com.rensavik.Unity.Pvr.Abstractions;


namespace Prividex.Code.Testings {
    public class PvrTestings : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> pvrPlayerGameObjects;
       
        private IEnumerator Start()
        {
            // Waiting one frame lets other components' Start methods run before playback is
            // requested.
            yield return null;

            foreach (GameObject pvrPlayerGameObject in pvrPlayerGameObjects)
            {
                // Each listed object needs an IPvrSequence component; otherwise GetComponent
                // returns null and the next call throws, ending the loop.
                IPvrSequence pvrPlayer = pvrPlayerGameObject.GetComponent<IPvrSequence>();
                pvrPlayer.PlayFromUrl("http://content.example/files/locations/object_types/unity_object_types/dxt5_pvr/00001824.xml", 30, false, true);                
            }
        }
    }
}
