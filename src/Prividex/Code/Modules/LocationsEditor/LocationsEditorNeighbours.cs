/*
 * Shows and edits the ids of the eight locations around the current one, keyed by offsets from
 * (-1,-1) to (1,1), with negative y as the top row. Run copies the incoming map, pushes each id as
 * text to its UnityEvent and keeps the callback. The Set methods overwrite entries in that copy as
 * the fields change. CommitAndClose hands the copy to the callback and then asks the UI manager to
 * close this instance. Close drops the edits, and the caller's dictionary is never changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Prividex.Code.Modules.UI.Management.Abstractions;
using com.rensavik.Unity.Convergence.Abstractions;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal class LocationsEditorNeighbours : AbstractUiConfig, IUi
    {
        [SerializeField]
        private AbstractConvergence mainConvergence;
        [SerializeField]
        private UnityEvent<string> onSetLeftTop;
        [SerializeField]
        private UnityEvent<string> onSetMiddleTop;
        [SerializeField]
        private UnityEvent<string> onSetRightTop;
        [SerializeField]
        private UnityEvent<string> onSetLeftMiddle;
        [SerializeField]
        private UnityEvent<string> onSetRightMiddle;
        [SerializeField]
        private UnityEvent<string> onSetLeftBottom;
        [SerializeField]
        private UnityEvent<string> onSetMiddleBottom;
        [SerializeField]
        private UnityEvent<string> onSetRightBottom;
        /// <summary>
        /// Working copy. Edits stay here until CommitAndClose passes it on.
        /// </summary>
        private Dictionary<Vector2Int, uint> neighbours;
        private Action<Dictionary<Vector2Int, uint>> callbackDone;

        public AbstractUiConfig UiConfig => this;

        public void Run(Action<Dictionary<Vector2Int, uint>> callbackDone, Dictionary<Vector2Int, uint> neighboursLocationsIdsMap)
        {
            // All eight offsets must be present in the input, or the indexer throws
            // KeyNotFoundException. The centre key (0,0) is copied but never shown.
            neighbours = new Dictionary<Vector2Int, uint>(neighboursLocationsIdsMap);
            this.callbackDone = callbackDone;
            onSetLeftTop.Invoke(neighboursLocationsIdsMap[new Vector2Int(-1, -1)].ToString());
            onSetMiddleTop.Invoke(neighboursLocationsIdsMap[new Vector2Int(0, -1)].ToString());
            onSetRightTop.Invoke(neighboursLocationsIdsMap[new Vector2Int(1, -1)].ToString());
            onSetLeftMiddle.Invoke(neighboursLocationsIdsMap[new Vector2Int(-1, 0)].ToString());
            onSetRightMiddle.Invoke(neighboursLocationsIdsMap[new Vector2Int(1, 0)].ToString());
            onSetLeftBottom.Invoke(neighboursLocationsIdsMap[new Vector2Int(-1, 1)].ToString());
            onSetMiddleBottom.Invoke(neighboursLocationsIdsMap[new Vector2Int(0, 1)].ToString());
            onSetRightBottom.Invoke(neighboursLocationsIdsMap[new Vector2Int(1, 1)].ToString());
        }

        public void SetLeftTop(string value)
        {
            // Stores the absolute value of the parsed text, so "-42" becomes 42. Text that isn't
            // an integer makes int.Parse throw and leaves the entry unchanged. The other seven
            // setters work the same way for their own offsets.
            neighbours[new Vector2Int(-1, -1)] = (uint)Mathf.Abs(int.Parse(value));
        }

        public void SetMiddleTop(string value)
        {
            neighbours[new Vector2Int(0, -1)] = (uint)Mathf.Abs(int.Parse(value));
        }

        public void SetRightTop(string value)
        {
            neighbours[new Vector2Int(1, -1)] = (uint)Mathf.Abs(int.Parse(value));
        }

        public void SetLeftMiddle(string value)
        {
            neighbours[new Vector2Int(-1, 0)] = (uint)Mathf.Abs(int.Parse(value));
        }

        public void SetRightMiddle(string value)
        {
            neighbours[new Vector2Int(1, 0)] = (uint)Mathf.Abs(int.Parse(value));
        }

        public void SetLeftBottom(string value)
        {
            neighbours[new Vector2Int(-1, 1)] = (uint)Mathf.Abs(int.Parse(value));
        }

        public void SetMiddleBottom(string value)
        {
            neighbours[new Vector2Int(0, 1)] = (uint)Mathf.Abs(int.Parse(value));
        }

        public void SetRightBottom(string value)
        {
            neighbours[new Vector2Int(1, 1)] = (uint)Mathf.Abs(int.Parse(value));
        }

        /// <summary>
        /// The callback gets the dictionary this instance holds, not a new copy, and it runs before
        /// the close.
        /// </summary>
        public void CommitAndClose()
        {
            callbackDone.Invoke(neighbours);
            InnerClose();
        }

        public void Close()
        {
            InnerClose();
        }

        private void InnerClose()
        {
            // Closing goes through the UI manager found via the main convergence, not through a
            // direct Destroy.
            mainConvergence.Ask<IUiManager>().CloseUiInstance(gameObject);
        }

        GameObject IUi.gameObject => gameObject;
    }
}
