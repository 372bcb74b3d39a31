/*
 * One stretch of a runner level: a tag filter that chooses which sections may appear, a length
 * range and an optional overlay section. RunnerScene fills SectionPool and OverlaySection at
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class RunnerSubscene
{
    public string[] IncludeTags = new string[0];
    public string[] ExcludeTags = new string[0];
    public int MinDistance = 1;                 // min distance in units until next subscene
    public int MaxDistance = 1;                 // max distance in units until next subscene
    public string OverlaySectionName;
        
    [HideInInspector] public List<RunnerSection> SectionPool = new List<RunnerSection>();
    [HideInInspector] public RunnerSection OverlaySection;

    public RunnerSubscene() {
    }

    /// <summary>
    /// Keys that are missing keep the field defaults.
    /// </summary>
    public RunnerSubscene(YamlObject yaml) {
        if (yaml.get("include").Count > 0) {
            IncludeTags = yaml.get("include").Select(y => y.s()).ToArray();
        }
        if (yaml.get("exclude").Count > 0) {
            ExcludeTags = yaml.get("exclude").Select(y => y.s()).ToArray();
        }
        if (yaml.get("minDistance").valid()) {
            MinDistance = yaml.get("minDistance").i();
        }
        if (yaml.get("maxDistance").valid()) {
            MaxDistance = yaml.get("maxDistance").i();
        }
        if (yaml.get("overlaySection").valid()) {
            OverlaySectionName = yaml.get("overlaySection").s();
        }
    }
    
    /// <summary>
    /// Allowed when any include tag matches and no exclude tag does; with the default empty include
    /// list nothing is allowed.
    /// </summary>
    public bool MatchTags(RunnerSection section) {
        return Matches(section, IncludeTags) && !Matches(section, ExcludeTags);
    }

    /// <summary>
    /// A tag matches through "All" (only for sections with a Start), an equal entry in Tags, or the
    /// section name followed by optional spaces and '#': tag "Jump" matches "Jump", "Jump #2" and
    /// "Jump  #3", but not "Jumper" or "Jump 2".
    /// </summary>
    private static bool Matches(RunnerSection section, string[] tags) {
        for (int j = 0; j < tags.Length; j++) {
            if (tags[j] == "All" && section.Start != null) {
                return true;
            }
            for (int k = 0; k < section.Tags.Length; k++) {
                if (tags[j] == section.Tags[k]) {
                    return true;
                }
            }
            // match the section name, allow an appended '#' number after the name
            if (section.name.StartsWith(tags[j])) {
                if (section.name.Length == tags[j].Length) {
                    return true;
                } else {
                    for (var l = tags[j].Length; l < section.name.Length; l++) {
                        if (section.name[l] == '#') {
                            return true;
                        }
                        if (section.name[l] != ' ') {
                            break;
                        }
                    }
                }
            }
        }
        return false;
    }
}
