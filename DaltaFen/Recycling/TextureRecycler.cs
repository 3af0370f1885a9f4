/*
 * Pools Texture2D objects that all share the width, height, format and mipmap setting given to the
 * constructor. The activate and deactivate hooks are empty, so a reused texture keeps its old
 * pixels. Pooled textures beyond desiredMaxCapacity are released with Unity's Object.Destroy.
 */
namespace DaltaFen.Recycling
{
   using System;
   using UnityEngine;

   public class TextureRecycler : ObjectRecycler<Texture2D>
   {
      private int width;
      private int height;
      private TextureFormat format;
      private bool generateMipMaps;

      /// <summary>
      /// Unlike the array and generic recyclers, the capacity has to be given here and limits how
      /// many idle textures stay pooled.
      /// </summary>
      public TextureRecycler(int width, int height, TextureFormat format, bool generateMipMaps, int desiredMaxCapacity) : base(desiredMaxCapacity)
      {
         this.width = width;
         this.height = height;
         this.format = format;
         this.generateMipMaps = generateMipMaps;
      }

      protected override void Activate(Texture2D obj)
      {
      }

      protected override Texture2D AllocateNew()
      {
         return new Texture2D(width, height, format, generateMipMaps);
      }

      protected override void Deactivate(Texture2D obj)
      {
      }

      protected override void Destroy(Texture2D obj)
      {
         UnityEngine.Object.Destroy(obj);
      }
   }
}
