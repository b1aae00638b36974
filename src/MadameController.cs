/*
 * Sets up a madame with her own threat memory and 1-second recognition, and with no regimen plan
 * at all.
 */
namespace Boomtown
{
    public class MadameController : AIController
    {
        public MadameController() : base() { }

        protected override void Start()
        {
            base.Start();
            Threat.SetSharedMemory(false);
            Threat.SetRecognitionSeconds(1f);
        }

        protected override PlanData FindRegimenPlan()
        {
            return null;
        }
    }
}
