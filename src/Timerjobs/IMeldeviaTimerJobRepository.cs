/*
 * Read access to the recorded timer jobs and their start times.
 */
using System.Collections.Generic;

namespace Briretro.BLL.Timerjobs
{
    public interface IMeldeviaTimerJobRepository
    {
        IEnumerable<MeldeviaTimerJob> GetInformations();
    }
}
