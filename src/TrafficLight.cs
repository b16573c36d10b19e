/*
 * Shows a traffic light state by recoloring three material slots of a mesh. Start finds the
 * renderer and switches all lamps off; Set then copies the lit or unlit material into each slot,
 * so only the chosen lamp shows its color.
 */
using UnityEngine;

public class TrafficLight : MonoBehaviour
{
    [SerializeField] private TRAFFIC_LIGHT lights;
    [SerializeField] private MeshRenderer mesh;
    public enum TRAFFIC_LIGHT
    {
        OFF,
        RED,
        YELLOW,
        GREEN        
    }
    /// <summary>
    /// Index 0 is the unlit look, 1 red, 2 yellow, 3 green; Set reads all four.
    /// </summary>
    [SerializeField] Material[] mat_color_lights = new Material[4];

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any renderer assigned in the Inspector with the one on this object.
        mesh = GetComponent<MeshRenderer>();
        Set(TRAFFIC_LIGHT.OFF);
    }

    void Update()
    {
    }

    public void Set(TRAFFIC_LIGHT lights)
    {
        this.lights = lights;

        // Slot 0 is never touched; slots 1 to 3 take the red, yellow and green lamps in turn, so
        // the mesh needs at least four materials.
        switch (this.lights)
        {
            case TRAFFIC_LIGHT.OFF:
                mesh.materials[1].CopyPropertiesFromMaterial(mat_color_lights[0]);
                mesh.materials[2].CopyPropertiesFromMaterial(mat_color_lights[0]);
                mesh.materials[3].CopyPropertiesFromMaterial(mat_color_lights[0]);                
                break;
            case TRAFFIC_LIGHT.RED:
                mesh.materials[1].CopyPropertiesFromMaterial(mat_color_lights[1]);
                mesh.materials[2].CopyPropertiesFromMaterial(mat_color_lights[0]);
                mesh.materials[3].CopyPropertiesFromMaterial(mat_color_lights[0]);
                break;
            case TRAFFIC_LIGHT.YELLOW:
                mesh.materials[1].CopyPropertiesFromMaterial(mat_color_lights[0]);
                mesh.materials[2].CopyPropertiesFromMaterial(mat_color_lights[2]);
                mesh.materials[3].CopyPropertiesFromMaterial(mat_color_lights[0]);
                break;
            case TRAFFIC_LIGHT.GREEN:
                mesh.materials[1].CopyPropertiesFromMaterial(mat_color_lights[0]);
                mesh.materials[2].CopyPropertiesFromMaterial(mat_color_lights[0]);
                mesh.materials[3].CopyPropertiesFromMaterial(mat_color_lights[3]);
                break;
        }
    }
}
