/*
 * Holds the numbers for one level of a skill: a level, a description, a recast value and three
 * power/duration pairs. Each numeric value has its own EncryptInt field, starting at 0. The only
 * way to reach it is an int property whose getter and setter pass through that wrapper's Value.
 */
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class SkillLevel
    {
        public int level;
        public string description;

        /// <summary>
        /// Backing store for recast. Each property below reads and writes only its matching
        /// wrapper, so adding a value needs both a new field and a new property.
        /// </summary>
        private EncryptInt _recast = new EncryptInt(0);
        private EncryptInt _power1 = new EncryptInt(0);
        private EncryptInt _duration1 = new EncryptInt(0);
        private EncryptInt _power2 = new EncryptInt(0);
        private EncryptInt _duration2 = new EncryptInt(0);
        private EncryptInt _power3 = new EncryptInt(0);
        private EncryptInt _duration3 = new EncryptInt(0);

        public int recast
        {
            get { return _recast.Value; }
            set { _recast.Value = value; }
        }
        public int power1
        {
            get { return _power1.Value; }
            set { _power1.Value = value; }
        }
        public int duration1
        {
            get { return _duration1.Value; }
            set { _duration1.Value = value; }
        }
        public int power2
        {
            get { return _power2.Value; }
            set { _power2.Value = value; }
        }
        public int duration2
        {
            get { return _duration2.Value; }
            set { _duration2.Value = value; }
        }
        public int power3
        {
            get { return _power3.Value; }
            set { _power3.Value = value; }
        }
        public int duration3
        {
            get { return _duration3.Value; }
            set { _duration3.Value = value; }
        }
    }

}
