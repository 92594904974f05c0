using SellaTix.Model.Model;

namespace SellaTix.Interface
{
    /// <summary>
    /// Query and save of one record of an edit page.
    /// </summary>
    public interface IAction<TModel>
    {
        ResultData QueryData(TModel queryParams);

        ResultData Save(TModel model);
    }
}
