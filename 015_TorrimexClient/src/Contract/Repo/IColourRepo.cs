using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of Colour records.
    /// </summary>
    public interface IColourRepo : IBaseColourRepo, IBaseWebRepo
    {
    }
}
