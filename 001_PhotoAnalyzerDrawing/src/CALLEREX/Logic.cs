/*
 * Holds the processing chain: the entities (blocks), the links between them, the profile
 * describing the available block types, and counters for ids and per-type names. Creation methods
 * only build objects and advance counters, so the caller must still add them with AddEntity or
 * AddLink. TryCreateLink finds its ends by lookup in EntityCollection, so both entities must be
 * added first. Assigning ProfileDescription re-binds existing entities to the matching new type
 * descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALLEREX.Description;

namespace CALLEREX
{
    /// <summary>
    /// Класс, описывающий сущность:
    ///  - Расположение блоков на экране
    ///  - Параметры блоков
    ///  - Связь блоков
    /// </summary>
    public class Logic
    {
        public List<Entity> EntityCollection { get; private set; } = new List<Entity>();
        public List<Link> LinkCollection { get; private set; } = new List<Link>();

        //Список из чисел, которые показывают сколько объектов определенного типа было создано
        //Это нужно для того, чтобы присваивать имена создаваемым объектам(Например "Color33")
        public List<int> EntityTypeCounters { get; private set; } = new List<int>();

        /// <summary>
        /// Next free ids. Explicit-id creation raises them, so later automatic ids skip past any id
        /// that was passed in.
        /// </summary>
        private int mEntityIdCounter;
        private int mLinkIdCounter;

        private ProfileDescription mProfileDescription = new ProfileDescription();

        public Logic()
        {
        }

        /// <summary>
        /// Matches the description's Id, whereas TryCreateEntity(int) takes a position in the list.
        /// </summary>
        public EntityDescription findEntityDescription(int index)
        {
            return ProfileDescription.EntityTypes.Find(x => x.Id == index);
        }

        /// <summary>
        /// Создать новый объект в цепочке (Появляется блок на экране)
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <param name="desc_id">Описание блока</param>
        /// <returns>Созданный объект</returns>
        public Entity TryCreateEntity(int id, int desc_id)
        {
            var desc = ProfileDescription.getEntityDescription(desc_id);

            if (desc == null)   throw new Exception("No such Block " + desc_id);

            Entity ent = new Entity(desc);
            ent.Id = id;

            // Keeps the counter above every id passed in. With the counter at 5, id 2 gives max(6,
            // 3) = 6 and id 10 gives 11.
            mEntityIdCounter = Math.Max(mEntityIdCounter + 1, id + 1);
            return ent;
        }

        /// <summary>
        /// Стандартный метод для создания блоков (перед ним могут быть добавлены дополнительные проверки)
        /// </summary>
        /// <param name="index">Индекс Описания из массива Блоков</param>
        /// <returns>Новый объект</returns>
        public Entity TryCreateEntity(int index)
        {

            // EntityTypeCounters gets one slot per type only in the ProfileDescription setter, so
            // a profile must be assigned through it before this is called.
            if (index >= ProfileDescription.EntityTypes.Count) { throw new Exception("Entity Index is more then in Collection"); }

            Entity e = new Entity(ProfileDescription.EntityTypes[index]) { Id = mEntityIdCounter++ };
            // The name is the type name plus that type's running count: "Color" with count 33
            // gives "Color33", and the count becomes 34. The "Name" key resolves to the entity's
            // separate Name property.
            e["Name"].Parameter = ProfileDescription.EntityTypes[index].Name + EntityTypeCounters[index]++;

            return e;
        }

        /// <summary>
        /// Клонирует указанную сущность
        /// </summary>
        /// <param name="origin">Оригинальная сущность для клонирования</param>
        /// <returns></returns>
        public Entity CloneEntity(Entity origin)
        {
            if (origin == null) throw new ArgumentNullException("Failed to clone entity! Invalid source entity.");

            // The description is fetched from the current profile by Id. The new entity holds that
            // description's default values and Id 0, not the origin's values or Id.
            var desc = origin.Description as EntityDescription is EntityDescription 
                ? ProfileDescription.getEntityDescription((origin.Description as EntityDescription).Id)
                : null;

            if (desc == null)   throw new ArgumentException("Failed to clone entity! Invalid source entity description.");

            return new Entity(desc);
        }

        /// <summary>
        /// Создать новый объект в цепочке (Появляется провод)
        /// </summary>
        /// <param name="link_id">Идентификатор</param>
        /// <param name="from_ent">Откуда</param>
        /// <param name="from_ent_out">Откуда: Идентификатор Блока</param>
        /// <param name="to_ent">Куда</param>
        /// <param name="to_ent_inp">Куда: Идентификатор Блока</param>
        /// <returns>Созданный объект</returns>
        public Link TryCreateLink(int link_id, int from_ent, int from_ent_out, int to_ent, int to_ent_inp)
        {
            Link l = new Link();
            l.Id = link_id;
            // Entity(int) returns null for an id that is not in EntityCollection, so either end
            // can stay null.
            l.FromEntity = Entity(from_ent);
            l.FromEntityIdOutput = from_ent_out;
            l.ToEntity = Entity(to_ent);
            l.ToEntityIdInput = to_ent_inp;

            // Same rule as for entity ids: the counter ends at least one past link_id.
            this.mLinkIdCounter = Math.Max(mLinkIdCounter + 1, link_id + 1);

            return l;
        }

        public Link TryCreateEmptyLink()
        {
            return new Link { Id = mLinkIdCounter++ };
        }

        public Entity AddEntity(Entity ent)
        {
            EntityCollection.Add(ent);
            return ent;
        }

        public void RemoveEntity(Entity ent)
        {
            // Only the list entry is removed; links pointing at this entity stay in
            // LinkCollection.
            EntityCollection.Remove(ent);
        }

        public Link AddLink(Link link)
        {
            LinkCollection.Add(link);
            return link;
        }

        public void RemoveLink(Link link)
        {
            LinkCollection.Remove(link);
        }

        public ProfileDescription ProfileDescription
        {
            get
            {
                return mProfileDescription;
            }
            set
            {
                // Counters only grow, so the counts for types already present carry over to the
                // new profile.
                while (EntityTypeCounters.Count < value.EntityTypes.Count)
                {
                    EntityTypeCounters.Add(0);
                }

                // Each existing entity whose description Id matches a new type receives that
                // description, and Entity's Description setter then merges in any new properties.
                // Entities whose type is absent from the new profile keep their old description.
                foreach (var desc in value.EntityTypes)
                {
                    foreach (var entity in EntityCollection)
                    {
                        if (((EntityDescription)entity.Description).Id == desc.Id)
                        {
                            entity.Description = desc;
                        }
                    }
                }
                mProfileDescription = value;
            }
        }

        /// <summary>
        /// Linear search returning the first entity with the id, or null.
        /// </summary>
        public Entity Entity(int id)
        {
            Entity ret = null;
            foreach (var e in EntityCollection)
            {
                if (e.Id == id) { ret = e; break; }
            }
            return ret;
        }

        public Link Link(int id)
        {
            Link ret = null;
            foreach (var l in LinkCollection)
            {
                if (l.Id == id) { ret = l; break; }
            }
            return ret;
        }

        public int AcquireNewEntityId()
        {
            return mEntityIdCounter++;
        }
    }
}
