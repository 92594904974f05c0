/*
 * Base for business classes. It lazily builds one typed data-access object per instance. Around
 * each unit of work it opens a DbHelper on the configured connection, hands it to the DAL (or a
 * supplied one), runs a callback and disposes the helper afterwards.
 */
using Carpa.Web.Script;
using SellaTix.DAL;
using SellaTix.Interface;
using System;

namespace SellaTix.BLL
{
    public class BLLParent<Tdal> : IBLL where Tdal : DALParent
    {
        Tdal dal;
        public BLLParent() { }

        public Tdal DAL
        {
            get
            {
                // Built on first access and reused after that; CreateDAL can be overridden to
                // supply a different instance.
                if (dal == null)
                    dal = CreateDAL();
                return dal;
            }
        }

        protected virtual Tdal CreateDAL()
        {
            // Passes the runtime type, so the subclass's own type, not BLLParent, drives the
            // lookup.
            return AutoCreateDALAttribute.CreateInstall<Tdal>(GetType());
        }
        public virtual void CreateDbHelper(Action<DbHelper> fun)
        {
            DbHelper db = new DbHelper(DBManager.ConnectString);
            try
            {
                if (this.DAL != null
                    && this.DAL.GetType().IsClass)
                {
                    // The DAL gets the helper before fun runs, so its queries use the same
                    // connection the callback receives.
                    this.DAL.Db = db;
                }
                fun(db);
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                }
            }
        }

        public virtual void CreateDbHelper<T>(Action<DbHelper, T> fun, Func<T> dalFun) where T : IDataAccessDAL
        {
            using (DbHelper db = new DbHelper(DBManager.ConnectString))
            {
                // dalFun is called inside the using block, so the DAL it returns is bound to this
                // call's helper.
                var nDal = dalFun();
                if (nDal != null
                    && nDal.GetType().IsClass)
                {
                    nDal.Db = db;
                }
                fun(db, nDal);
            }
        }
    }
}
