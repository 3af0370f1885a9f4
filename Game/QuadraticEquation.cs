/*
 * Models y = Gradient·(x − Offest)² + Constant, a parabola written around its turning point.
 * CreateEquation fixes that turning point and solves Gradient so the curve also passes through a
 * second point.
 */
using UnityEngine;

public class QuadraticEquation
{
    public float Gradient { get; set; }
    public float Constant { get; set; }
    public float Offest { get; set; }

    public float GetY(float x)
    {
        float difference = x - Offest;
        return (Gradient * difference * difference) + Constant;
    }

    public static QuadraticEquation CreateEquation(Vector2 point, Vector2 turningPoint)
    {
        QuadraticEquation quadraticEquation = new QuadraticEquation()
        {
            Constant = turningPoint.y,
            Offest = turningPoint.x,
        };

        // The denominator expands (Offest − point.x)². For turning point (0,4) and point (2,0),
        // this gives −(4 − 0)/4 = −1.
        quadraticEquation.Gradient = -(quadraticEquation.Constant - point.y) / 
            ((quadraticEquation.Offest * quadraticEquation.Offest) - 2 * quadraticEquation.Offest * point.x + (point.x * point.x));

        return quadraticEquation;
    }
}
