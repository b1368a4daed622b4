/*
 * Looks up project entities by id, name or key in keyed collections, plain sequences or
 * dictionaries, returning success as a bool and the match through an out parameter. Misses are
 * reported through RegularMessages with the entity type's class display string and the chosen
 * display target; single-id lookups stay silent for id 0 unless checkZeroId is set. The multi-item
 * variants collect every miss and report them in one message.
 */
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Helpers
{
  public static class FindHelper
  {
    #region Public Methods
    public static bool TryFindEntity<T>(this int id, PreprocessorCollection<T> collection,
                                        out T entity, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter,
                                        bool checkZeroId = false)
      where T : IProjectEntity, ISerializableObject, ICreateClone<T>
    {
      entity = default(T);

      // Only positive ids are looked up. Id 0 counts as an empty reference: with checkZeroId false
      // it returns false with no message, while a negative id such as -3 is still reported.
      if ((id > 0) && (collection.TryGetValue(id, out entity)))
      {
        return true;
      }
      else if (checkZeroId || id != 0)
      {
        RegularMessages.ErrorNotFoundEntity(typeof(T).GetClassDisplayString(), id, errorDisplay);
      }

      return false;
    }

    public static bool TryFindEntity<T>(string name, PreprocessorCollection<T> collection, out T entity, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
      where T : IProjectEntity, ISerializableObject, ICreateClone<T>
    {
      // Takes the first entity with an equal Name by scanning rather than by key; a miss is always
      // reported.
      entity = collection.FirstOrDefault(v => v.Name == name);

      if (entity != null)
      {
        return true;
      }
      else
      {
        RegularMessages.ErrorNotFoundEntity(typeof(T).GetClassDisplayString(), name, errorDisplay);
      }

      return false;
    }

    /// <summary>
    /// Follows the same id rules as the keyed overload, but does a linear search for the first
    /// entity with a matching Id.
    /// </summary>
    public static bool TryFindEntity<T>(this int id, IEnumerable<T> collection, out T entity, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter, bool checkZeroId = false)
      where T : IProjectEntity
    {
      entity = default(T);

      if (id > 0)
      {
        entity = collection.FirstOrDefault(i => i.Id == id);

        if (entity != null)
        {
          return true;
        }
      }

      if (checkZeroId || (id != 0))
      {
        RegularMessages.ErrorNotFoundEntity(typeof(T).GetClassDisplayString(), id, errorDisplay);
      }

      return false;
    }

    /// <summary>
    /// T is unconstrained, so the message uses T's ClassDisplayStringAttribute when one is present
    /// and null otherwise; a null key makes Dictionary.TryGetValue throw.
    /// </summary>
    public static bool TryFindEntity<T>(string key, Dictionary<string, T> map, out T entity, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
    {
      if (map.TryGetValue(key, out entity))
      {
        return true;
      }
      else
      {
        RegularMessages.ErrorNotFoundEntity(typeof(T).GetClassDisplayString(), key, errorDisplay);
      }

      return false;
    }

    /// <summary>
    /// Does a linear name search, like the PreprocessorCollection overload.
    /// </summary>
    public static bool TryFindEntity<T>(string name, IEnumerable<T> collection, out T entity, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
      where T : IProjectEntity
    {
      entity = collection.FirstOrDefault(v => v.Name == name);

      if (entity != null)
      {
        return true;
      }
      else
      {
        RegularMessages.ErrorNotFoundEntity(typeof(T).GetClassDisplayString(), name, errorDisplay);
      }

      return false;
    }

    public static bool TryFindEntities<T>(this int[] ids, PreprocessorCollection<T> collection,
                                          out List<T> entities,
                                          MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
      where T : IProjectEntity, ISerializableObject, ICreateClone<T>
    {
      // With null or empty ids the method returns false, entities stays null and no message is
      // shown. Otherwise entities holds every found entity in input order even when false is
      // returned, duplicate ids add the entity again, and, unlike the single-id lookup, id 0 is
      // looked up and reported.
      entities = null;

      if ((ids != null) && (ids.Length > 0))
      {
        List<int> notFound = new List<int>();
        entities = new List<T>();

        foreach (int id in ids)
        {
          if (collection.TryGetValue(id, out T e))
          {
            entities.Add(e);
          }
          else
          {
            notFound.Add(id);
          }
        }

        if (notFound.Count == 0)
        {
          return true;
        }
        else
        {
          // One message lists all missing ids. For example, ids {1, 7, 9} with 7 and 9 absent
          // gives entities [1] and reports [7, 9].
          RegularMessages.ErrorNotFoundEntities(typeof(T).GetClassDisplayString(), notFound.ToArray(), errorDisplay);
        }
      }

      return false;
    }

    /// <summary>
    /// Has the same contract as the keyed overload above, with one linear search per id.
    /// </summary>
    public static bool TryFindEntities<T>(this int[] ids, IEnumerable<T> collection,
                                          out List<T> entities,
                                          MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
      where T : IProjectEntity
    {
      entities = null;

      if ((ids != null) && (ids.Length > 0))
      {
        List<int> notFound = new List<int>();
        entities = new List<T>();

        foreach (int id in ids)
        {
          T e = collection.FirstOrDefault(c => c.Id == id);

          if (e != null)
          {
            entities.Add(e);
          }
          else
          {
            notFound.Add(id);
          }
        }

        if (notFound.Count == 0)
        {
          return true;
        }
        else
        {
          RegularMessages.ErrorNotFoundEntities(typeof(T).GetClassDisplayString(), notFound.ToArray(), errorDisplay);
        }
      }

      return false;
    }

    public static bool TryFindEntities<T>(string[] names,
                                          PreprocessorCollection<T> collection,
                                          out List<T> entities,
                                          MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
      where T : IProjectEntity, ISerializableObject, ICreateClone<T>
    {
      entities = null;

      if ((names != null) && (names.Length > 0))
      {
        List<string> notFound = new List<string>();
        entities = new List<T>();

        foreach (string name in names)
        {
          // Names are matched by scanning, so the first entity with that Name wins when a name
          // repeats in the collection.
          T e = collection.FirstOrDefault(c => c.Name == name);

          if (e != null)
          {
            entities.Add(e);
          }
          else
          {
            notFound.Add(name);
          }
        }

        if (notFound.Count == 0)
        {
          return true;
        }
        else
        {
          RegularMessages.ErrorNotFoundEntities(typeof(T).GetClassDisplayString(), notFound.ToArray(), errorDisplay);
        }
      }

      return false;
    }
    #endregion
  }
}
