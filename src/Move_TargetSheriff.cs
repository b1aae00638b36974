/*
 * Picks a living law character as the owner's target and draws the weapon on completion.
 * Precondition and Think both use FindSheriffs. Think prefers any lawman driven by a
 * SheriffController and otherwise takes the nearest one. It fails when none are found.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown {
    public sealed class Move_TargetSheriff : Move {

        public static string Name = "target sheriff";

        public Move_TargetSheriff(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_TargetSheriff(owner);
        }

        public static bool Precondition(Character owner) {
            // True when at least one living law character with an AI exists.
            return FindSheriffs().Count() > 0;
        }

        public override void Think() {

            if (m_owner.AIController != null) {
                Game.Log(Game.DebugCategory.AI, m_owner, "Finding Lawman");
                var sheriffs = FindSheriffs();
                if (sheriffs.Count() > 0) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Found " + sheriffs.Count() + " Lawman");
                    m_owner.AIController.StopMoving();
                    Character sheriff = null;
                    Character closestSheriff = null;
                    float closestSqrDist = float.PositiveInfinity;

                    // Find closest sheriff or any sheriff that is the sheriffs main target
                    foreach (ID<Character> s in sheriffs) {
                        if (s.Get(out sheriff)) {
                            // A SheriffController ends the loop and wins regardless of distance,
                            // even over a closer lawman seen earlier.
                            if (sheriff.AIController is SheriffController) {
                                closestSheriff = sheriff;
                                break;
                            } else {
                                // Squared distance keeps the order without a square root: lawmen
                                // at 3 and 5 units compare as 9 and 25, so the first is chosen.
                                float sqrDist = Vector3.SqrMagnitude(sheriff.GetPosition() - m_owner.GetPosition());
                                if (sqrDist < closestSqrDist) {
                                    closestSqrDist = sqrDist;
                                    closestSheriff = sheriff;
                                }
                            }
                        }
                    }
                    
                    Game.Log(Game.DebugCategory.AI, m_owner, "Found Lawman " + closestSheriff.m_name.GetShortName());
                    m_owner.AIController.SetTarget(closestSheriff);
                    m_completed = true;
                } else {
                    m_failed = true;
                }
            }
        }

        public override void OnComplete() {
            base.OnComplete();
            // Draws only if not already drawn.
            if (!m_owner.IsWeaponDrawn) {
                m_owner.DrawWeapon();
            }
        }

        private static IEnumerable<ID<Character>> FindSheriffs() {
            // Dead characters and those without an AIController are excluded.
            return Database<Character>.Find(character => character.AIController != null && character.AIController.IsLaw() && !character.IsDead);
        }

    }
}
