using System.Web.Mvc;
using PlanEvalWeb.Data.Data;

namespace PlanEvalWeb.Controllers {
    /// <summary>
    /// Gives every action its database context, made for the controller and disposed with it.
    /// </summary>
    public abstract class ControllerBase : Controller {
        protected ControllerBase() {
            Context = new PlanEvalDbContext();
        }

        protected PlanEvalDbContext Context { get; private set; }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                Context.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
