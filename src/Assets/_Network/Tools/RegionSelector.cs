/*
 * Picks the game region whose status page answers an HTTP request fastest. Start runs TestRegions
 * on a background thread and, as a coroutine, polls it once per frame, so onRegionDetermined is
 * invoked on Unity's main thread. TestRegions times the US and EU pages in parallel and returns
 * the faster one.
 */
using Assets._Debug;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using System.Diagnostics;
using System.Linq;

namespace Assets._Network.Tools
{
    public class RegionSelector : Singleton<RegionSelector>
    {
        public class RegionInfo
        {
            public string TestUrl;
            public System.Threading.Thread TestThread;
            public Regions Region;
            /// <summary>
            /// Stays at double.MaxValue until a probe succeeds, so a failed region loses to any
            /// region with a measured time.
            /// </summary>
            public double RequestTime = double.MaxValue;

            public RegionInfo(Regions regionEnum, string url)
                : base()
            {
                Region = regionEnum;
                TestUrl = url;
                TestThread = null;
            }
        }
        RegionInfo selectedRegion;

        public Action<RegionInfo> onRegionDetermined;

        // The regions' status pages: the settings REGION_US_URL and REGION_EU_URL.
        public string usStatusUrl = Environment.GetEnvironmentVariable("REGION_US_URL");
        public string euStatusUrl = Environment.GetEnvironmentVariable("REGION_EU_URL");

        private IEnumerator Start()
        {
            var probe = new System.Threading.Thread(() => selectedRegion = TestRegions()) { IsBackground = true };
            probe.Start();
            while (probe.IsAlive)
            {
                yield return null;
            }
            if (onRegionDetermined != null)
            {
                onRegionDetermined(selectedRegion);
            }
        }

        private object region_lock = new object();
        private RegionInfo TestRegions()
        {
            List<RegionInfo> regions = new List<RegionInfo> {
                new RegionInfo(Regions.US, usStatusUrl),
                new RegionInfo(Regions.EU, euStatusUrl)

            };
            foreach (var item in regions)
            {
                RegionInfo currentItem = item;

                currentItem.TestThread = new System.Threading.Thread(() =>
                {
                    currentItem.RequestTime = TestSpeed(currentItem.TestUrl);
                });
                currentItem.TestThread.IsBackground = true;
                currentItem.TestThread.Start();
            }

            foreach (var currentItem in regions)
            {
                // Waits up to 10 s for each region in turn. A probe still running after that is
                // compared using whatever time it holds at that point.
                currentItem.TestThread.Join(10000);
            }

            RegionInfo result = null;
            foreach (var currentItem in regions)
            {
                // The strict less-than keeps the earlier region on ties, so US is chosen when both
                // probes fail.
                if (result == null || currentItem.RequestTime < result.RequestTime)
                {
                    result = currentItem;
                }
            }
            return result ?? regions.First();

        }

        private static double TestSpeed(string url)
        {
            // Makes up to four attempts, each with a 2 s timeout, and the first success returns
            // the elapsed milliseconds up to GetResponse. Exceptions are swallowed and the next
            // attempt starts; if all four attempts fail, the result is double.MaxValue.
            for (int i = 0; i < 4; ++i)
                try
                {
                    var timer = Stopwatch.StartNew();
                    var request = (HttpWebRequest)HttpWebRequest.Create(url);
                    request.Timeout = 2000;
                    var response = (HttpWebResponse)request.GetResponse();
                    timer.Stop();
                    response.Close();
                    return timer.Elapsed.TotalMilliseconds;
                }
                catch (Exception e)
                {
                }

            return double.MaxValue;
        }
    }
}
