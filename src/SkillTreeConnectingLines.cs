using Rennelor;

using UnityEngine;

public class SkillTreeConnectingLines : MonoBehaviour {

    private const float _missingTransformConnectionDistance = 2.65f;
    private Transform _leftConnectionTransform;
    private Transform _rightConnectionTransform;
    private Vector3 _leftConnectionPosition;
    private Vector3 _rightConnectionPosition;
    private float _originalConnectionYPosition;

    private Transform _cachedTransform;
    
    public void Init(Transform leftConnection, Transform rightConnection) {
        _cachedTransform = transform;
        
        _leftConnectionTransform = leftConnection;
        _rightConnectionTransform = rightConnection;

        if(_leftConnectionTransform != null && _rightConnectionTransform == null) {
            _rightConnectionPosition = _leftConnectionTransform.position + (Vector3.right * _missingTransformConnectionDistance);
            _originalConnectionYPosition = _rightConnectionPosition.y;
        } else if(_leftConnectionTransform == null && _rightConnectionTransform != null) {
            _leftConnectionPosition = _rightConnectionTransform.position + (Vector3.left * _missingTransformConnectionDistance);
            _originalConnectionYPosition = _leftConnectionPosition.y;
        }
    }

    void Update() {
        if(_leftConnectionTransform != null && _rightConnectionTransform != null) {
            //set the proper position between the transforms
            _cachedTransform.position = (_leftConnectionTransform.position + _rightConnectionTransform.position) / 2;

            //rotate the line in the proper direction
            _cachedTransform.right = (_rightConnectionTransform.position - _leftConnectionTransform.position).normalized;
        } else if(_leftConnectionTransform != null && _rightConnectionTransform == null) {
            _rightConnectionPosition = _leftConnectionTransform.position + (Vector3.right * _missingTransformConnectionDistance);
            _rightConnectionPosition.y = _originalConnectionYPosition;

            //rotate the line in the proper direction
            _cachedTransform.position = (_leftConnectionTransform.position + _rightConnectionPosition) / 2;
            _cachedTransform.right = (_rightConnectionPosition - _leftConnectionTransform.position).normalized;
        } else if(_leftConnectionTransform == null && _rightConnectionTransform != null) {
            _leftConnectionPosition = _rightConnectionTransform.position + (Vector3.left * _missingTransformConnectionDistance);
            _leftConnectionPosition.y = _originalConnectionYPosition;

            //rotate the line in the proper direction
            _cachedTransform.position = (_rightConnectionTransform.position + _leftConnectionPosition) / 2;
            // The direction still runs from left to right, so the line keeps the same orientation
            // as in the other cases.
            _cachedTransform.right = (_rightConnectionTransform.position - _leftConnectionPosition).normalized;
        }
    }
}
