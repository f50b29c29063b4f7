/*
 * Loads a spell's template prefab by id, reads its waypoints, turns them into spline positions and
 * builds the main and shadow line meshes from them, both 0.1 wide.
 */
using UnityEngine;
using System.Collections.Generic;
using Unicorn;

public class SpellTemplate : MonoBehaviour {

    [SerializeField] private MeshFilter CustomLineRenderer;
    [SerializeField] private MeshFilter ShadowLineRenderer;

    private Vector3[] _splinePositions;

    public void Init(string spellId) {
        GameObject spellTemplateInstance = Instantiate(Resources.Load("SpellTemplates/" + spellId)) as GameObject;
        spellTemplateInstance.transform.parent = transform;
        // Waypoints are read as world positions after the template has been parented here.
        List<Vector3> wayPoints = GetWaypoints(spellTemplateInstance.transform);
        _splinePositions = LineRendererUtils.CreateSplineFromWayPoints(wayPoints);

        CustomLineRenderer.mesh = LineRendererUtils.GenerateLineMeshFromPositions(_splinePositions, 0.1f);
        ShadowLineRenderer.mesh = LineRendererUtils.GenerateLineMeshFromPositions(_splinePositions, 0.1f);
    }

    /// <summary>
    /// Null until Init has run; Spell calls Init before asking for the positions.
    /// </summary>
    public Vector3[] GetSplinePositions() {
        return _splinePositions;
    }

    public List<Vector3> GetWaypoints(Transform templateRoot) {
        Transform waypointsParent = templateRoot.FindChild("Waypoints");
        List<Vector3> wayPoints = new List<Vector3>();

        // Waypoints keep the child order under "Waypoints", which sets the direction the player
        // must trace.
        for(int i = 0; i < waypointsParent.childCount; i++) {            
            wayPoints.Add(waypointsParent.GetChild(i).position);
        }
        return wayPoints;
    }

}
