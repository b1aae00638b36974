using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Draws a first name for the gender and a last name from the pools in Resources/Data/Names.
    /// </summary>
    public class NameGenerator
    {
        private List<string> m_male;
        private List<string> m_female;
        private List<string> m_last;

        public void Init()
        {
            m_male = LoadList("Data/Names/Male");
            m_female = LoadList("Data/Names/Female");
            m_last = LoadList("Data/Names/Last");
        }

        public Character.Name Generate(Character.Gender gender)
        {
            List<string> first = gender == Character.Gender.Female ? m_female : m_male;
            Character.Name name = new Character.Name();
            name.First = first[UnityEngine.Random.Range(0, first.Count)];
            name.Last = m_last[UnityEngine.Random.Range(0, m_last.Count)];
            return name;
        }

        /// <summary>
        /// A text resource read as a list, one entry a line; blank lines are skipped.
        /// </summary>
        public static List<string> LoadList(string path)
        {
            return Resources.Load<TextAsset>(path).text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
        }
    }
}
