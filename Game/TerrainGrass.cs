/*
 * Stores one serialized grass parameter set and exposes it through a plain get/set property.
 */
using UnityEngine;

public class TerrainGrass : MonoBehaviour 
{
    [SerializeField] private TerrainGrassGenerator.GrassParameters grassParameters;
    
    public TerrainGrassGenerator.GrassParameters GrassParameters { get { return grassParameters; } set { grassParameters = value; } }
}
