namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Anything a datastore session can load, save or delete: a stored entity or a collection of
    /// them.
    /// </summary>
    public interface IEntity
    {
    }
}
