/*
 * Reads and stamps rows of the MeldeviaTimerJob table through the shared unit of work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Briretro.DAL.UnitOfWork;

namespace Briretro.BLL.Timerjobs
{
    public class MeldeviaTimerJobRepository : IMeldeviaTimerJobRepository
    {
        private readonly IUnitOfWork _unitOfWork;

        public MeldeviaTimerJobRepository(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<MeldeviaTimerJob> GetInformations()
        {
            // The whole table is loaded; ToList returns a concrete list that can be enumerated
            // repeatedly.
            return _unitOfWork.GetRepository<MeldeviaTimerJob>().Query().ToList();
        }

        public void SetStarted(string name, DateTimeOffset started)
        {
            // This only updates an existing row. A name with no row changes nothing and raises no
            // error, so the job's row must already exist.
            _unitOfWork.SqlQueryNoRead("UPDATE [MeldeviaTimerJob] SET [Started] = @Started WHERE [Name] = @Name", CommandType.Text, 0,
                new SqlParameter("Started", started), new SqlParameter("Name", name));
        }
    }
}
