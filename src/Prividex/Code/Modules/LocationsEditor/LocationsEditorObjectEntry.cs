/*
 * Shows one object as an entry in the editor's object list. Run registers the entry as an editor
 * handler, stores the id, type id and label, and builds the display text from labelFormat by
 * replacing its tags. Trigger asks the editor to select this id. The selection and deselection
 * callbacks then report through onSelectionChange whether this entry is the selected one. The
 * entry destroys itself when its id is deleted and unregisters when destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Prividex.Code.Modules.Locations.Objects.Abstractions;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal class LocationsEditorObjectEntry : MonoBehaviour, IObjectSelectionHandler, ILocationsEditorHandler, ISelectedObjectDeselectionHandler
    {
        private const string IdTag = "%id%";
        private const string TypeIdTag = "%type_id%";
        private const string LabelTag = "%label%";
        [SerializeField]
        private UnityEvent onRun;
        [Tooltip("Tags: %id%, %type_id%, %label%.")]
        [SerializeField]
        private string labelFormat;
        [SerializeField]
        private UnityEvent<string> onLabelChange;
        [SerializeField]
        private UnityEvent<bool> onSelectionChange;
        [SerializeField]
        private LocationsEditorConnector editorConnector;
        private int typeId;
        private string label;
        internal int Id { get; private set; }

        internal void Run(int id, int typeId, string label)
        {
            editorConnector.RegisterHandler(this);
            Id = id;
            this.typeId = typeId;
            this.label = label;
            UpdateText();
            onRun.Invoke();
        }

        private void UpdateText()
        {
            // Example: the format "%id% (%type_id%) %label%" with id 7, type 3 and label "Tree"
            // gives "7 (3) Tree".
            onLabelChange.Invoke(labelFormat.Replace(IdTag, Id.ToString()).Replace(TypeIdTag, typeId.ToString()).Replace(LabelTag, label));
        }

        public void Trigger()
        {
            editorConnector.SelectObject(Id);
        }

        public void HandleObjectSelection(ILocationsObject locationsObject)
        {
            // Every entry gets each selection callback, so only the entry with the matching id
            // turns on and the others turn off.
            onSelectionChange.Invoke(locationsObject.Id == Id);
        }

        public void HandleSelectedObjectDeselection()
        {
            onSelectionChange.Invoke(false);
        }

        /// <summary>
        /// Deletion callbacks reach every entry, and only the one with the matching id removes
        /// itself.
        /// </summary>
        public void HandleObjectDeletion(int id)
        {
            if (Id == id)
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            editorConnector.UnregisterHandler(this);
        }

        /// <summary>
        /// Updates the shown text. Selection matching and deletion matching use the new id from
        /// here on.
        /// </summary>
        public void ChangeId(int newId) 
        {
            Id = newId;
            UpdateText();
        }
    }
}
