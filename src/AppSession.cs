/*
 * Holds mutable state for one collection session. The constructor fills every field with a
 * default, so a new session starts with empty lists and zero counters. SetData later swaps in
 * whole result and log lists and refreshes LastUpdate.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Obsalin
{
    public class AppSession
    {
        public string Id { get; set; } = Guid.NewGuid().ToString("N");
        [JsonIgnore]
        public Account Account { get; set; }
        public string Target { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string LastProcess { get; set; }
        public string SearchKeyword { get; set; }
        public string Category { get; set; }
        public int TargetLimit { get; set; }
        public bool IsDebug { get; set; }
        public bool IsLoadImage { get; set; }
        public int Page { get; set; }
        public int ScrollKe { get; set; }
        public bool IsProcessing { get; set; }
        public bool IsStopScroll { get; set; }
        public AppSettings Cfg { get; set; }
        public List<LeadTarget> Targets { get; set; }
        public List<Lead> Results { get; set; }
        public List<Log> Logs { get; set; }
        public List<string> ListIds { get; set; }
        public List<string> ListIdsStr { get; set; }
        public int JmlInsert { get; set; }
        public int JmlUpdate { get; set; }
        public int JmlIgnored { get; set; }
        public DateTime LastUpdate { get; set; }
        public AppSession() : this("", "", new AppSettings())
        {
        }

        /// <summary>
        /// Every list starts empty, so callers can append without null checks. Cfg is stored by
        /// reference as given.
        /// </summary>
        public AppSession(string code, string name, AppSettings cfg)
        {
            Code = code;
            Name = name;
            LastProcess = "";
            SearchKeyword = "";
            Category = "";
            TargetLimit = 10;
            IsDebug = false;
            IsLoadImage = false;
            // Page and ScrollKe both start at 1, not 0.
            Page = 1;
            ScrollKe = 1;
            IsProcessing = false;
            IsStopScroll = false;
            Cfg = cfg;
            Targets = new List<LeadTarget>();
            Results = new List<Lead>();
            Logs = new List<Log>();
            ListIds = new List<string>();
            ListIdsStr = new List<string>();
            JmlInsert = 0;
            JmlUpdate = 0;
            JmlIgnored = 0;
            // LastUpdate is in UTC. Only this constructor and SetData change it; setting other
            // properties does not.
            LastUpdate = DateTime.UtcNow;
        }

        /// <summary>
        /// The caller's list references are assigned, not copied, so later changes to those lists
        /// show up in the session. A null argument leaves that property null.
        /// </summary>
        public void SetData(List<Lead> results, List<Log> logs)
        {
            Results = results;
            Logs = logs;
            LastUpdate = DateTime.UtcNow;
        }
    }
}
