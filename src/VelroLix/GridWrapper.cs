/*
 * Wraps one map grid layer. It sets the grid's cell size from its layer type, snaps the offsets it
 * receives to whole units before handing them to an interpolator, and positions the layer on Z.
 * CameraLocationRig initializes the layers, feeds them negated hero offsets and sets their depth
 * each frame through GridWrapperZPair.
 */
using UnityEngine;
using System;

namespace VelroLix
{
    [Serializable]
    public class GridWrapper : MonoBehaviour
    {
        [SerializeField] private GridWrapperType _type;
        [SerializeField] private Transform       _z;
        [SerializeField] private Transform       _rotation;
        [SerializeField] private Transform       _offset;
        [SerializeField] private Grid            _grid;
        [SerializeField] private Interpolator    _offsetInterpolator;

        public Transform GetGridTransform() => _grid.transform;

        public void Initialize()
        {
            // A type not listed here leaves the grid's cell size unchanged.
            switch (_type)
            {
                case GridWrapperType.Background:
                    _grid.cellSize = new Vector3(GlobalMapSettings.LocationWidth, GlobalMapSettings.LocationHeight, 1f);
                    break;

                case GridWrapperType.GravityCell:
                    _grid.cellSize = new Vector3(GlobalMapSettings.GravityHexagonWidth, GlobalMapSettings.GravityHexagonHeight, 1f);
                    break;
                
                case GridWrapperType.Cell:
                    _grid.cellSize = new Vector3(GlobalMapSettings.LocationHexagonWidth, GlobalMapSettings.LocationHexagonHeight, 1f);
                    break;

                case GridWrapperType.GravityBackground:
                    _grid.cellSize = new Vector3(GlobalMapSettings.LocationWidth, GlobalMapSettings.GravityLocationHeight, 1f);
                    break;
            }
        }

        public void SetPosition(Vector3 position)
        {
            float _pilarAlignFactor = 0.6479766f;
            // Y is scaled and floored here. Only the gravity types undo the scaling below, so the
            // other types keep the scaled value.
            position = new Vector3((float)Mathf.FloorToInt(position.x), (float)Mathf.FloorToInt(position.y * _pilarAlignFactor), (float)Mathf.FloorToInt(position.z));
            
            if (_type == GridWrapperType.GravityCell || _type == GridWrapperType.GravityBackground)
            position = new Vector3(position.x, position.y / _pilarAlignFactor,  position.z);

            if (_type == GridWrapperType.GravityBackground)
            position = new Vector3(position.x, position.y / 0.83921874f,  position.z);

            // Example for a hexagon Cell layer: offset (10.7, 20, 0) becomes (10, floor(12.96) =
            // 12, 0), then 23 after the +11 shift.
            if (_grid.cellLayout == GridLayout.CellLayout.Hexagon) position += Vector3.up * 11f;

            // On an odd screen size the target moves half a unit. Example: a height of 1081 turns
            // 23 into 22.5.
            _offsetInterpolator.SetTargetLocalPosition(
                new Vector3(
                    Mathf.FloorToInt(position.x) - (Screen.width % 2) * 0.5f,
                    Mathf.FloorToInt(position.y) - (Screen.height % 2) * 0.5f,
                    (float)Mathf.FloorToInt(position.z)));
        }

        public void Deinitialize()
        {
        }

        internal void SetZ(float z)
        {
            // Keeps the grid's current local x and y and changes only the depth.
            _z.localPosition = new Vector3(_grid.transform.localPosition.x, _grid.transform.localPosition.y, z);
        }
    }

    [Serializable]
    public class GridWrapperZPair
    {
        public GridWrapper GridWrapper;
        public float Z;
    }
}
