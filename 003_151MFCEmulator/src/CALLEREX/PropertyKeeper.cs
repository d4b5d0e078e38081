/*
 * Wraps each property description of a description object in a live property object, and lets
 * callers find these by numeric id or by name. On top of that it defines entities, links and a
 * Logic container that creates, numbers, stores and looks them up. Entity keeps a Name property
 * outside its Properties list and can merge in a new description later. Logic owns the entity and
 * link lists and two id counters. Creating an entity or link does not store it, so callers pass
 * the result to AddEntity or AddLink. Assigning ProfileDescription sizes the per-type name
 * counters and rebinds stored entities to the new entity descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using CALLEREX.Serialization;

namespace CALLEREX
{
    #region Property

    /// <summary>
    /// Holds one property object per supported property description. Lookups scan the list in
    /// order, so with duplicate ids or names the first match wins.
    /// </summary>
    public class PropertyKeeper
    {
        /// <summary>
        /// Backing field for Description.
        /// </summary>
        public CALLEREX.Description.BaseDescription mDescription;

        /// <summary>
        /// The base setter only swaps the description object, and existing property objects keep
        /// their old descriptions. Entity overrides it to merge the property lists.
        /// </summary>
        public virtual CALLEREX.Description.BaseDescription Description { get { return mDescription; } set { mDescription = value; } }

        /// <summary>
        /// Only value and enum properties end up here, in the order of the description's
        /// Properties.
        /// </summary>
        public List<EntityPropertyBase> Properties = new List<EntityPropertyBase>();

        public PropertyKeeper(CALLEREX.Description.BaseDescription desc)
        {
            // The field is set directly, not through the virtual Description property, so Entity's
            // merging setter is not run during construction.
            mDescription = desc;
            foreach (var prop_desc in mDescription.Properties)
            {
                AddProperty(prop_desc);
            }
        }

        /// <summary>
        /// Picks the property class from the runtime type of the description. A description that is
        /// neither a value nor an enum description produces no property object and is dropped. No
        /// check is made for an existing property with the same id.
        /// </summary>
        public void AddProperty(CALLEREX.Description.PropertyDescription prop_desc)
        {
            EntityPropertyBase ent = null;
            if (prop_desc as CALLEREX.Description.ValuePropertyDescription != null)
            {
                ent = new ValueProperty(prop_desc as CALLEREX.Description.ValuePropertyDescription);
            }
            // This test runs even when the first one matched, so a description that passes both
            // checks ends up as an EnumProperty.
            if (prop_desc as CALLEREX.Description.EnumPropertyDescription != null)
            {
                ent = new EnumProperty(prop_desc as CALLEREX.Description.EnumPropertyDescription);
            }
            if (ent != null) // HIDDEN PROPERTIES
            {
                Properties.Add(ent);
                ent = null;
            }
        }

        /// <summary>
        /// The getter returns the first property whose description Id equals id, or null. The
        /// setter assigns value to that first match's Parameter, choosing the cast from the
        /// description's type, and throws ArgumentNullException when no property has the id.
        /// </summary>
        public virtual EntityPropertyBase this[uint id]
        {
            get
            {
                foreach (var p in this.Properties)
                {
                    if (p.Description.Id == id)
                    {
                        return p;
                    }
                }
                return null;
            }
            set
            {
                foreach (var p in this.Properties)
                {
                    if (p.Description.Id == id)
                    {
                        if (p.Description as CALLEREX.Description.ValuePropertyDescription != null)
                        {
                            (p as ValueProperty).Parameter = value;
                        }
                        if (p.Description as CALLEREX.Description.EnumPropertyDescription != null)
                        {
                            (p as EnumProperty).Parameter = value;
                        }
                        return;
                    }
                }
                throw new ArgumentNullException("No such id");
            }
        }
        /// <summary>
        /// Same lookup, keyed by description Name with ordinal string equality, so case matters.
        /// </summary>
        public virtual EntityPropertyBase this[string key]
        {
            get
            {
                foreach (var p in this.Properties)
                {
                    if (p.Description.Name == key)
                    {
                        return p;
                    }
                }
                return null;
            }
            set
            {
                foreach (var p in this.Properties)
                {
                    if (p.Description.Name == key)
                    {
                        if (p.Description as CALLEREX.Description.ValuePropertyDescription != null)
                        {
                            (p as ValueProperty).Parameter = value;
                        }
                        if (p.Description as CALLEREX.Description.EnumPropertyDescription != null)
                        {
                            (p as EnumProperty).Parameter = value;
                        }
                        return;
                    }
                }
                throw new ArgumentNullException("No such name");
            }
        }
    }

    /// <summary>
    /// A property keeper built from a device description; the deserializer looks its properties up
    /// by id.
    /// </summary>
    public class DeviceSettings : PropertyKeeper
    {
        public DeviceSettings(CALLEREX.Description.DeviceDescription desc)
            : base(desc)
        {
        }
    }

    /// <summary>
    /// A scheme block: a property keeper built from an entity description, plus a numeric Id and a
    /// Name property that is not in Properties. As a result, id lookups and loops over Properties
    /// never see Name.
    /// </summary>
    public class Entity : PropertyKeeper
    {
        [Browsable(false)]
        public Int32 Id { get; set; }

        /// <summary>
        /// Each entity gets its own Name instance with a string data type and description Id 0;
        /// only the string indexer reaches it.
        /// </summary>
        public ValueProperty Name { get; set; } = new ValueProperty(new CALLEREX.Description.ValuePropertyDescription()
        {
            DataType = CALLEREX.Description.DataType.str,
            Name = "Name",
            Id = 0,
        });

        public Entity(CALLEREX.Description.EntityDescription desc)
            : base(desc)
        {
        }

        /// <summary>
        /// The setter merges rather than replaces. Every existing property whose id matches a new
        /// property description takes that description, and new ids get a property through
        /// AddProperty. Properties whose ids are absent from value stay in the list with their old
        /// descriptions. Example: old ids {1,2} and new ids {2,3} leave property 1 unchanged,
        /// property 2 rebound and property 3 added.
        /// </summary>
        public override CALLEREX.Description.BaseDescription Description
        {
            get
            {
                return mDescription;
            }
            set
            {
                foreach (var p in value.Properties)
                {
                    var f = false;
                    foreach (var prop in Properties)
                    {
                        if (prop.Description.Id == p.Id)
                        {
                            prop.Description = p;
                            f = true;
                        }
                    }
                    if (!f)
                    {
                        AddProperty(p);
                    }
                }
                mDescription = value;
            }

        }

        /// <summary>
        /// The key "Name" is answered by the separate Name property before the list is searched, so
        /// a list property with that name is never reachable by key.
        /// </summary>
        public override EntityPropertyBase this[string key]
        {
            get
            {
                if (key == "Name")
                {
                    return Name;
                }
                foreach (var p in this.Properties)
                {
                    if (p.Description.Name == key)
                    {
                        return p;
                    }
                }
                return null;
            }
            set
            {
                if (key == "Name")
                {
                    Name.Parameter = value;
                    return;
                }
                foreach (var p in this.Properties)
                {
                    if (p.Description.Name == key)
                    {
                        if (p.Description as CALLEREX.Description.ValuePropertyDescription != null)
                        {
                            (p as ValueProperty).Parameter = value;
                        }
                        if (p.Description as CALLEREX.Description.EnumPropertyDescription != null)
                        {
                            (p as EnumProperty).Parameter = value;
                        }
                        return;
                    }
                }
                throw new ArgumentNullException("No such name");
            }
        }
    }

    /// <summary>
    /// A directed connection from an output number of one entity to an input number of another. It
    /// holds entity references, not entity ids.
    /// </summary>
    public class Link
    {
        public int Id;
        public CALLEREX.Entity FromEntity;
        public int FromEntityIdOutput;
        public CALLEREX.Entity ToEntity;
        public int ToEntityIdInput;

        public Link() { }
    }

    #endregion

    #region Logic

    public class Logic
    {
        public List<CALLEREX.Entity> EntityCollection
        {
            get;
            private set;
        } = new List<CALLEREX.Entity>();

        public List<CALLEREX.Link> LinkCollection
        {
            get;
            private set;
        } = new List<CALLEREX.Link>();

        /// <summary>
        /// One counter per entity type, by position in the profile's EntityTypes, used to number
        /// default names. It is filled only by the ProfileDescription setter.
        /// </summary>
        public List<Int32> EntityTypeCounters
        {
            get;
            private set;
        } = new List<int>();

        /// <summary>
        /// Next free entity id, shared by both TryCreateEntity overloads and AcquireNewEntityId.
        /// </summary>
        private int mEntityIdCounter;
        private int mLinkIdCounter;

        /// <summary>
        /// Assigned without going through the setter, so EntityTypeCounters stays empty until
        /// ProfileDescription is set.
        /// </summary>
        private CALLEREX.Description.ProfileDescription mProfileDescription = new CALLEREX.Description.ProfileDescription();

        public Logic()
        {
        }

        /// <summary>
        /// Matches on description Id, not on list position, and returns null when nothing matches.
        /// </summary>
        public CALLEREX.Description.EntityDescription findEntityDescription(int index)
        {
            return this.ProfileDescription.EntityTypes.Find(x => x.Id == index);
        }

        /// <summary>
        /// Builds an entity with a given id and does not add it to EntityCollection. The counter
        /// moves past both its old value and id so later ids do not collide: counter 5 with id 2
        /// gives 6, and counter 5 with id 10 gives 11.
        /// </summary>
        public Entity TryCreateEntity(int id, int desc_id)
        {
            var ent_desc = this.ProfileDescription.getEntityDescription(desc_id);
            if (ent_desc == null)
            {
                throw new Exception("No such Block " + desc_id);
            }
            Entity entity = new Entity(ent_desc);
            entity.Id = id;
            mEntityIdCounter = Math.Max(mEntityIdCounter + 1, id + 1);
            return entity;
        }

        /// <summary>
        /// Uses the type at position index in EntityTypes, takes the next id, and names the entity
        /// after the type name plus that type's counter. For example, a type "Timer" with counter 2
        /// gives "Timer2" and the counter becomes 3. EntityTypeCounters must already hold an entry
        /// for index, and the entity is not stored.
        /// </summary>
        public Entity TryCreateEntity(int index)
        {
            if (index >= this.mProfileDescription.EntityTypes.Count)
            {
                throw new Exception("Entity Index is more then in Collection");
            }
            Entity entity = new Entity(this.mProfileDescription.EntityTypes[index]);
            entity.Id = this.mEntityIdCounter++;
            entity["Name"].Parameter = this.mProfileDescription.EntityTypes[index].Name + this.EntityTypeCounters[index]++;
            return entity;
        }

        /// <summary>
        /// Looks the description up again in the current profile by the origin's type Id and
        /// returns a new entity built from it. The origin's Id, Name and parameter values are not
        /// copied, and the new Id stays 0.
        /// </summary>
        public Entity CloneEntity(Entity origin)
        {
            if (origin == null)
            {
                throw new ArgumentNullException("Failed to clone entity! Invalid source entity.");
            }

            CALLEREX.Description.EntityDescription ent_desc = origin.Description as CALLEREX.Description.EntityDescription != null ?
                this.ProfileDescription.getEntityDescription((origin.Description as CALLEREX.Description.EntityDescription).Id) : null;
            if (ent_desc == null)
            {
                throw new ArgumentException("Failed to clone entity! Invalid source entity description.");
            }

            return new Entity(ent_desc);
        }

        /// <summary>
        /// Resolves both entity ids against EntityCollection, so the entities must be added first;
        /// an unknown id leaves that end null. The link counter advances by the same rule as
        /// TryCreateEntity(id, desc_id), and the link is not stored.
        /// </summary>
        public Link TryCreateLink(int link_id, int from_ent, int from_ent_out, int to_ent, int to_ent_inp)
        {
            CALLEREX.Link lnk = new CALLEREX.Link();
            lnk.Id = link_id;
            lnk.FromEntity = this.Entity(from_ent);
            lnk.FromEntityIdOutput = from_ent_out;
            lnk.ToEntity = this.Entity(to_ent);
            lnk.ToEntityIdInput = to_ent_inp;
            mLinkIdCounter = Math.Max(mLinkIdCounter + 1, link_id + 1);
            return lnk;
        }

        /// <summary>
        /// Takes the next link id and leaves both ends unset.
        /// </summary>
        public Link TryCreateEmptyLink()
        {
            return new Link() { Id = mLinkIdCounter++ };
        }

        public Entity AddEntity(Entity ent)
        {
            EntityCollection.Add(ent);
            return ent;
        }

        /// <summary>
        /// Removes the first occurrence only. LinkCollection is not touched, so links to this
        /// entity stay until they are removed separately.
        /// </summary>
        public void RemoveEntity(Entity ent)
        {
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

        public CALLEREX.Description.ProfileDescription ProfileDescription
        {
            get
            {
                return this.mProfileDescription;
            }
            // Pads EntityTypeCounters with zeros up to the new type count but never shrinks or
            // resets it. It then rebinds each stored entity whose description Id matches a new
            // entity type, through Entity's merging Description setter. The cast expects every
            // stored entity's description to be an EntityDescription.
            set
            {
                while (this.EntityTypeCounters.Count < value.EntityTypes.Count)
                {
                    this.EntityTypeCounters.Add(0);
                }

                foreach (var ent_desc in value.EntityTypes)
                {
                    foreach (var ent in this.EntityCollection)
                    {
                        if (((CALLEREX.Description.EntityDescription)ent.Description).Id == ent_desc.Id)
                        {
                            ent.Description = ent_desc;
                        }
                    }
                }
                this.mProfileDescription = value;
            }
        }

        /// <summary>
        /// Linear search returning the first entity with the id, or null.
        /// </summary>
        public Entity Entity(int id)
        {
            Entity retEntity = null;
            foreach (var i in this.EntityCollection)
            {
                if (i.Id == id)
                {
                    retEntity = i;
                    break;
                }
            }
            return retEntity;
        }

        /// <summary>
        /// Same linear search over LinkCollection, returning null when no link has the id.
        /// </summary>
        public Link Link(int id)
        {
            Link retEntity = null;
            foreach (var i in this.LinkCollection)
            {
                if (i.Id == id)
                {
                    retEntity = i;
                    break;
                }
            }
            return retEntity;
        }

        /// <summary>
        /// Returns the current counter and advances it, sharing the counter with TryCreateEntity.
        /// </summary>
        public int AcquireNewEntityId()
        {
            return mEntityIdCounter++;
        }
    }

    #endregion
}
