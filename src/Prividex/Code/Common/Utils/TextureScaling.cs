/*
 * Downscales a texture in bilinear steps, each shrinking width and height to no less than minRatio
 * of their current size, until the target size is reached. Every ScaleTexture call builds a new
 * texture and destroys its input, so intermediates are freed and only the returned texture
 * remains.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    // Only works on ARGB32, RGB24 or Alpha8 textures that are marked readable.
    public abstract class TextureScaling : UnityEngine.Object
    {
        public static Texture2D HighQualityDownscale( Texture2D sourceTexture, Vector2Int targetSize, bool destroySourceTexture, float minRatio = 0.55f)
        {
            // Required for manual bilateral scaling.
            var modifiedTexture = new Texture2D( sourceTexture.width , sourceTexture.height );
            modifiedTexture.SetPixels( sourceTexture.GetPixels() );

            if( destroySourceTexture )
            {
                Destroy( sourceTexture );    
            }
            
            // With minRatio of 1 or more the clamp below would never let the size shrink, so one
            // direct step is used instead.
            if (minRatio >= 1.0f)
            {
                // Use standard bilinear scaling.
                modifiedTexture = ScaleTexture( modifiedTexture, targetSize.x, targetSize.y, false , true);
                modifiedTexture.Apply( false , true );
                return modifiedTexture;
            }
            
            var limit = 100;
            // Sizes are ints, so this holds whenever either dimension differs. For example, with
            // minRatio 0.5 and a width of 400 going to 100, the first step clamps 0.25 to 0.5 and
            // gives 200, and the second uses 0.5 and gives 100.
            while (Math.Abs( modifiedTexture.width - targetSize.x ) > float.Epsilon || Math.Abs( modifiedTexture.height - targetSize.y ) > float.Epsilon)
            {
                var ratio = (float)targetSize.x / modifiedTexture.width;
                ratio = Mathf.Max( ratio, minRatio);
                var ratio2 = (float)targetSize.y / modifiedTexture.height;
                ratio2 = Mathf.Max( ratio2, minRatio);
                modifiedTexture = ScaleTexture( modifiedTexture, Mathf.CeilToInt( modifiedTexture.width * ratio ), Mathf.CeilToInt( modifiedTexture.height * ratio2 ), false , true);
                
                limit -= 1;
                if( limit == 0 )
                {
                    // Last bilinear scaling.
                    modifiedTexture = ScaleTexture( modifiedTexture, targetSize.x, targetSize.y, false, true);
                    break;
                }
            }
            
            // Apply(false, true) skips mipmaps and makes the texture unreadable, so pixels can no
            // longer be read from the result.
            modifiedTexture.Apply( false , true );
            return modifiedTexture;
        }

        // Normal bilinear scaling
        private static Texture2D ScaleTexture( Texture2D source, int targetWidth, int targetHeight, bool applyResultingTexture, bool destroySourceTexture)
        {
            var result = new Texture2D( targetWidth , targetHeight , source.format , false );
            var incX = 1.0f / targetWidth;
            var incY = 1.0f / targetHeight;
            var pixels = result.GetPixels(0);
            for (int i = 0, length = pixels.Length; i < length; i++) {
                // Pixel i sits at column i % targetWidth and row i / targetWidth, sampled at
                // normalized coordinates; in a 4 by 4 target, i = 6 samples (0.5, 0.25).
                pixels[i] = source.GetPixelBilinear(incX*((float)i%targetWidth), incY*Mathf.Floor(i/targetWidth));
            }
            result.SetPixels( pixels , 0 );
            if( applyResultingTexture )
            {
                result.Apply();
            }

            if( destroySourceTexture )
            {
                Destroy(source);    
            }
            
            return result;
        }
    }
}
