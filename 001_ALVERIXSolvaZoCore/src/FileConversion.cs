/*
 * Runs three server-side conversions (HEO, HEP and VRM) of a local zip through
 * FileConversionWebAPI, using the same four steps for each. The steps are: get an upload URL and a
 * compress-request id, upload the zip to that URL, call the Put step with the zip path and the id,
 * then poll the request status every 500 ms. A failed step throws an Exception. Polling ends only
 * when the status reads "failed" or "finished", or when a status fetch fails. The last polled
 * result is returned for either end status, so callers must check its status themselves.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace ALVERIX.SolvaZo.Core
{
    public class FileConversion
    {
        /// <summary>
        /// A single API client built from the server URL and shared by all three conversions.
        /// </summary>
        private readonly FileConversionWebAPI _webApi;

        public FileConversion(string serverUrl)
        {
            _webApi = new FileConversionWebAPI(serverUrl);
        }

        public async Task<FileConversionWebAPI.HEOResult> ConvertHEOAsync(string localZipPath)
        {

            // 1. form HEO
            ProvideHandle<FileConversionWebAPI.HEOResult> presignedUrlHandle =
                await _webApi.FetchPresignedUrlForHEO();

            // The handle carries both the upload URL and Heo_Compress_Request.Id; steps 3 and 4
            // reuse that id.
            if (presignedUrlHandle.IsFailed)
            {
                throw new Exception("Failed to fetch presigned URL for HEO.");
            }

            Debug.Log("Comressing HEO File");

            // 2. upload file to S3
            string url = Uri.UnescapeDataString(presignedUrlHandle.Result.Upload_URL);
            // Percent-escapes in the returned URL are decoded first, for example %2F becomes /.
            // Only HTTP 200 counts as success, so any other code, even 201 or 204, throws.
            var uploadStatusCode = await _webApi.UploadZipPackage(localZipPath, url);

            if (uploadStatusCode != 200)
            {
                throw new Exception("Failed to upload HEO zip package.");
            }

            Debug.Log("Comressing HEO File");

            // 3. form HEO
            var convertStatusCode =
                await _webApi.PutZipPackageHEO(localZipPath, presignedUrlHandle.Result.Heo_Compress_Request.Id);

            // The Put step must also return exactly 200 before polling starts.
            if (convertStatusCode != 200)
            {
                throw new Exception("Failed to upload HEO zip package.");
            }

            Debug.Log("Comressing HEO File");

            // 4. loop rget HEO
            ProvideHandle<FileConversionWebAPI.HEOResult> convertedInfo = null;
            // The loop has no time limit. It ends only on an end status or a failed fetch, waiting
            // 500 ms between fetches.
            var isProcessing = true;
            while (isProcessing)
            {
                convertedInfo =
                    await _webApi.GetConvertedHEOInformation(presignedUrlHandle.Result.Heo_Compress_Request.Id);

                if (convertedInfo.IsFailed)
                {
                    throw new Exception("Failed to get converted HEO information.");
                }

                var status = convertedInfo.Result.Heo_Compress_Request.Status;
                // The comparison is exact and case-sensitive, so "Finished" would keep the loop
                // polling.
                if (status == "failed" || status == "finished")
                {
                    isProcessing = false;
                    break;
                }

                await Task.Delay(500);
            }

            // Returned for "failed" as well as for "finished".
            return convertedInfo.Result;
        }

        /// <summary>
        /// Same four steps as ConvertHEOAsync, keyed on Hep_Compress_Request. Here the poll loop
        /// ends by clearing the flag and logging the end status rather than by break.
        /// </summary>
        public async Task<FileConversionWebAPI.HEPResult> ConvertHEPAsync(string localZipPath)
        {
            // 1. form HEP
            ProvideHandle<FileConversionWebAPI.HEPResult> presignedUrlHandle =
                await _webApi.FetchPresignedUrlForHEP();

            if (presignedUrlHandle.IsFailed)
            {
                throw new Exception("Failed to fetch presigned URL for HEP.");
            }

            Debug.Log("Comressing HEP File");

            // 2. upload file to S3
            string url = Uri.UnescapeDataString(presignedUrlHandle.Result.Upload_URL);
            // The upload and the Put step must both return 200; otherwise an Exception stops the
            // conversion before polling.
            var uploadStatusCode = await _webApi.UploadZipPackage(localZipPath, url);

            if (uploadStatusCode != 200)
            {
                throw new Exception("Failed to upload HEO zip package.");
            }

            Debug.Log("Comressing HEP File");

            // 3. form HEP
            var convertStatusCode =
                await _webApi.PutZipPackageHEP(localZipPath, presignedUrlHandle.Result.Hep_Compress_Request.Id);

            if (convertStatusCode != 200)
            {
                throw new Exception("Failed to upload HEP zip package.");
            }

            Debug.Log("Comressing HEP File");

            // 4. loop rget HEP
            ProvideHandle<FileConversionWebAPI.HEPResult> convertedInfo = null;
            var isProcessing = true;
            while (isProcessing)
            {
                convertedInfo =
                    await _webApi.GetConvertedHEPInformation(presignedUrlHandle.Result.Hep_Compress_Request.Id);

                if (convertedInfo.IsFailed)
                {
                    throw new Exception("Failed to get converted HEO information.");
                }

                var status = convertedInfo.Result.Hep_Compress_Request.Status;
                if (status == "failed" || status == "finished")
                {
                    isProcessing = false;
                    Debug.Log("Processing completed with status: " + status);
                }
                else
                {
                    // The delay runs only for statuses that aren't an end status, so the end
                    // status is logged without an extra wait.
                    await Task.Delay(500);
                }
            }

            // convertedInfo is never null here, because the loop body runs at least once.
            return convertedInfo.Result;
        }

        /// <summary>
        /// Same flow for VRM, keyed on Vrm_Compress_Request.Id, with polling that ends the same way
        /// as in ConvertHEPAsync.
        /// </summary>
        public async Task<FileConversionWebAPI.VRMResult> ConvertVRMAsync(string localZipPath)
        {
            // 1. form VRM
            ProvideHandle<FileConversionWebAPI.VRMResult> presignedUrlHandle =
                await _webApi.FetchPresignedUrlForVRM();

            if (presignedUrlHandle.IsFailed)
            {
                throw new Exception("Failed to fetch presigned URL for VRM.");
            }

            Debug.Log("Comressing VRM File");

            // 2. upload file to S3
            string url = Uri.UnescapeDataString(presignedUrlHandle.Result.Upload_URL);
            var uploadStatusCode = await _webApi.UploadZipPackage(localZipPath, url);

            if (uploadStatusCode != 200)
            {
                throw new Exception("Failed to upload HEO zip package.");
            }

            Debug.Log("Comressing VRM File");

            // 3. form VRM
            var convertStatusCode =
                await _webApi.PutZipPackageVRM(localZipPath, presignedUrlHandle.Result.Vrm_Compress_Request.Id);

            if (convertStatusCode != 200)
            {
                throw new Exception("Failed to upload VRM zip package.");
            }

            Debug.Log("Comressing VRM File");

            // 4. loop rget VRM
            ProvideHandle<FileConversionWebAPI.VRMResult> convertedInfo = null;
            var isProcessing = true;
            while (isProcessing)
            {
                convertedInfo =
                    await _webApi.GetConvertedVRMInformation(presignedUrlHandle.Result.Vrm_Compress_Request.Id);

                if (convertedInfo.IsFailed)
                {
                    throw new Exception("Failed to get converted HEO information.");
                }

                var status = convertedInfo.Result.Vrm_Compress_Request.Status;
                // Any other status, including null, waits 500 ms and polls again.
                if (status == "failed" || status == "finished")
                {
                    isProcessing = false;
                    Debug.Log("Processing completed with status: " + status);
                }
                else
                {
                    await Task.Delay(500);
                }
            }

            return convertedInfo.Result;
        }
    }
}
