/*
 * Returns a random integer from Min to Max; Max is left out unless upperInclusive is set, and
 * equal bounds return Min.
 */
namespace DaltaFen.Maths
{
   using System;

   [Serializable]
   public struct IntRange
   {
      public int Min;
      public int Max;

      public int GetRand(bool upperInclusive = false)
      {
         if(Min==Max)
            return Min;
         else
            return UnityEngine.Random.Range(Min, (upperInclusive) ? Max+1 : Max);
      }
   }
}
