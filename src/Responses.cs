/*
 * Reply objects carrying a cancel flag; a recruit reply also carries an amount of money.
 */
using UnityEngine;

namespace Boomtown
{
    public abstract class Response
    {
        public bool m_cancelled = false;
    }

    public class RecruitResponse : Response
    {
        public int m_money;
    }
}
