/*
 * A plan runs an ordered queue of moves built from a PlanData, one move at a time. Think lets the
 * front move think until that move completes. Execute runs the front move and advances the queue
 * when it finishes. It reports Successful when the last move finishes, and Failed as soon as the
 * front move has failed. Evaluate sums the moves' costs, and Interrupt passes the owner to the
 * optional interrupt callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{

    public class Plan
    {
        public enum ExecutionResult
        {
            Ongoing,
            Successful,
            Failed
        }
        public Character Owner { get; private set; }
        public string    Name { get; private set; }
        public Motivation.Type Motivation { get; private set; }
        public int       Priority { get; private set; }
        Queue<Move>      m_moves = new Queue<Move>();
        Action<Character> m_onInterrupt;
        public Plan( Character owner, PlanData data )
        {
            Owner       = owner;
            Name        = data.m_name;
            Motivation  = data.m_motivation;
            Priority    = data.m_priority;
            m_onInterrupt = data.m_onInterrupt;
            foreach ( string moveName in data.m_moves )
            {
                AddMove( moveName );
            }
        }
        public void Interrupt()
        {
            if (m_onInterrupt != null)
            {
                m_onInterrupt( Owner );
            }
        }
        public void AddMove( string move )
        {
            m_moves.Enqueue( MoveFactory.Create( move, Owner ) );
        }
        public float Evaluate()
        {
            float cost = 0;
            foreach ( Move move in m_moves )
            {
                cost += move.GetCost();
            }
            return cost;
        }
        public void Think()
        {
            // Think needs at least one queued move, since Queue.Peek throws on an empty queue.
            Move move = m_moves.Peek();
            if ( move != null )
            {
                if ( !move.Completed )
                {
                    move.Think();
                }
            }
        }
        public ExecutionResult Execute()
        {
            if ( m_moves.Count > 0 )
            {
                Move move = m_moves.Peek();
                if ( move != null )
                {
                    if ( move.Failed )
                    {
                        return ExecutionResult.Failed;
                    }
                    else if ( move.Execute() )
                    {
                        // The last move is never dequeued, so GetCurrentMove still returns it
                        // after success. With moves A, B and C, A finishing dequeues A and returns
                        // Ongoing, the next call runs B, and C finishing returns Successful.
                        if ( m_moves.Count > 1 )
                        {
                            m_moves.Dequeue();
                        }
                        else
                        {
                            return ExecutionResult.Successful;
                        }
                    }
                }
            }
            else
            {
                // An empty queue is logged and reported as Ongoing, not as Failed.
                Debug.LogError( "Current plan has no moves." );
            }
            return ExecutionResult.Ongoing;
        }
        public Move GetCurrentMove()
        {
            if ( m_moves.Count > 0 )
            {
                return m_moves.Peek();
            }
            return null;
        }
    }

} // namespace Boomtown
