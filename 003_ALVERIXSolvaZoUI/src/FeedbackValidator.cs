/*
 * Checks feedback text fields and an optional image before sending. Text is checked first, in
 * argument order, and the first failing field decides the result. The image is checked only when
 * all text passes. Each outcome is a FeedbackValidationResult, whose constructors look up the
 * translated message.
 */
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public static class FeedbackValidator
    {
        public static FeedbackValidationResult Validate(Texture2D image, params string[] inputs)
        {
            // Select is lazy, so the loop stops evaluating at the first failing input. An empty
            // array skips the text checks.
            var charValidationResults = inputs.Select(x => ValidateString(x));
            foreach (var (error, characterCount) in charValidationResults)
            {
                if (error != FeedbackValidationError.None)
                {
                    return new FeedbackValidationResult(false, error, characterCount);
                }
            }
            
            var texValidationResult = ValidateTexture(image);
            if (texValidationResult != FeedbackValidationError.None)
            {
                return new FeedbackValidationResult(false, texValidationResult);
            }

            return new FeedbackValidationResult();
        }

        /// <summary>
        /// The same rules for exactly two fields: A is checked before B, then the image.
        /// </summary>
        public static FeedbackValidationResult Validate(string inputA, string inputB, Texture2D image)
        {
            var (errorA, characterCountA) = ValidateString(inputA);
            if (errorA != FeedbackValidationError.None)
            {
                return new FeedbackValidationResult(false, errorA, characterCountA);
            }
            
            var (errorB, characterCountB) = ValidateString(inputB);
            if (errorB != FeedbackValidationError.None)
            {
                return new FeedbackValidationResult(false, errorB, characterCountB);
            }
            
            
            var texValidationResult = ValidateTexture(image);
            if (texValidationResult != FeedbackValidationError.None)
            {
                return new FeedbackValidationResult(false, texValidationResult);
            }

            return new FeedbackValidationResult();
        }

        private static (FeedbackValidationError error, int characterCount) ValidateString(string input)
        {
            // Null, empty or whitespace-only text counts as missing, with a count of 0.
            if (string.IsNullOrWhiteSpace(input))
            {
                return (FeedbackValidationError.RequiredFieldMissing, 0);
            }

            const int characterCountLimit = 5000;
            // 5000 characters pass; 5001 fail and report 5001.
            if (input.Length > characterCountLimit)
            {
                return (FeedbackValidationError.ExceedsCharacterLimit, input.Length);
            }

            return (FeedbackValidationError.None, input.Length);
        }

        private static FeedbackValidationError ValidateTexture(Texture2D image)
        {
            // The image is optional, so no image always passes.
            if (image == null)
            {
                return FeedbackValidationError.None;
            }

            // 10 MiB, which is 10,485,760 bytes.
            const int limiteBytes = 10 * 1024 * 1024;
            
            // Measures the raw in-memory data, not the PNG that is sent. A 2048×2048 RGBA32
            // texture without mipmaps is 16,777,216 bytes and fails.
            var bytes = image.GetRawTextureData().Length;
            if (bytes > limiteBytes)
            {
                return FeedbackValidationError.ExceedsImageSizeLimit;
            }

            return FeedbackValidationError.None;
        }
    }
}
