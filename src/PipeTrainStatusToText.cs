/*
 * Every frame, writes a one-line train status, built from the train manager's state, into the Text
 * on this object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class PipeTrainStatusToText : MonoBehaviour
    {
        // Update is called once per frame
        private void Update()
        {
            var text = GetComponent<Text>();

            text.text = GetStatusText();
        }

        private string GetStatusText()
        {
            // With no train manager, the label reads TRAIN DISABLED and no status is queried.
            if (Game.TrainManager == null)
            {
                return "TRAIN DISABLED";
            }

            string retVal = string.Empty;

            Train.Status status = Game.TrainManager.GetStatus();

            switch (status)
            {
                // Away shows a countdown to the next train, formatted by TimeManager.
                case Train.Status.Away:
                    string timeToTrain = TimeManager.ConvertTimeToString(Game.TrainManager.GetNextTrainTime());
                    retVal = "NEXT TRAIN IN " + timeToTrain;
                    break;
                case Train.Status.Arriving:
                    retVal = "TRAIN IS ARRIVING";
                    break;
                // A stopped train shows a departure countdown only once a departure has been
                // scheduled; until then it reads as stationed.
                case Train.Status.Stopped:
                    {
                        if (Game.TrainManager.IsDepartureScheduled())
                        {
                            retVal = "TRAIN IS DEPARTING IN " + TimeManager.ConvertTimeToString(Game.TrainManager.GetDepartureTime());
                        }
                        else
                        {
                            retVal = "TRAIN IS STATIONED";
                        }
                    }
                    break;
                case Train.Status.Departing:
                    retVal = "TRAIN IS DEPARTING";
                    break;
                // Any other status returns the empty string, which blanks the label.
                default:
                    break;
            }

            return retVal;
        }
    }
}
