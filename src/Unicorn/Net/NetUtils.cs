/*
 * Picks a random retry delay in [0, numRetries² × retryBaseMs) ms, returned in seconds. For
 * example, base 500 with 3 retries gives under 4.5 s.
 */
using System;

namespace Unicorn.Net
{
    internal class NetUtils
    {
        public static float CalculateRetryDelaySecs(int retryBaseMs, int numRetries)
        {
            Random random = new Random();
            int delayMs = random.Next(numRetries * numRetries * retryBaseMs);
            return delayMs / 1000f;
        }
    }
}
