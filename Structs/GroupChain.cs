/*
 * Counts how many times each group string has been added to a named chain, keyed in a dictionary
 * from group to count. AddForwardGroup creates or increments an entry, and GetCount reads it,
 * giving zero for groups never added.
 */
using System;
using System.Collections.Generic;
namespace Structs{    [Serializable()]
    public class GroupChain
    {
        public string name = null;
        public Dictionary<string, int> forwardGroups = new Dictionary<string, int>();
 
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public Dictionary<string, int> ForwardGroups
        {
            get
            {
                return this.forwardGroups;
            }
            // Replacing the dictionary swaps every count at once; a null value makes later adds
            // and lookups throw.
            set
            {
                this.forwardGroups = value;
            }
        }
 
        public GroupChain(string name)
        {
            this.name = name;
        }
 
        /// <summary>
        /// Adding "a" twice leaves its count at 2; a null group throws from ContainsKey.
        /// </summary>
        public void AddForwardGroup(string group)
        {
            if (this.forwardGroups.ContainsKey(group))
            {
                this.forwardGroups[group]++;
            }
            else
            {
                this.forwardGroups.Add(group, 1);
            }
        }
 
        public int GetCount(string group)
        {
            // Missing groups read as 0 instead of raising KeyNotFoundException.
            if (!this.forwardGroups.ContainsKey(group))
            {
                return 0;
            }

            return this.forwardGroups[group];
        }
    }}
