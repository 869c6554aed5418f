// Stands in for the H5 SDK's record (fields and repeating groups by tag) and repeating group (a list of records).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace h5sdkCSharp
{
    public class CH5IRecord : IDisposable
    {
        private readonly SortedDictionary<int, CH5IHsCommTagItem> items = new SortedDictionary<int, CH5IHsCommTagItem>();
        private readonly SortedDictionary<int, CH5IGroup> groups = new SortedDictionary<int, CH5IGroup>();
        private List<KeyValuePair<int, object>> tour;
        private int tourIndex;

        /// <summary>The message that the record belongs to, which keeps the last error.</summary>
        internal CH5IHsCommMessage Owner;

        public void Dispose()
        {
        }

        /// <summary>The field of the tag, made empty when the record has none; null for a group's tag.</summary>
        public CH5IHsCommTagItem GetItem(int tag)
        {
            if (groups.ContainsKey(tag)) return null;
            if (!items.TryGetValue(tag, out var item)) items[tag] = item = new CH5IHsCommTagItem();
            return item;
        }

        public CH5IGroup GetGroup(int tag) => groups.TryGetValue(tag, out var group) ? group : null;

        public CH5IGroup SetGroup(int tag)
        {
            if (groups.TryGetValue(tag, out var group)) return group;
            items.Remove(tag);
            return groups[tag] = new CH5IGroup { Owner = Owner };
        }

        public int GetShift(int tag) => items.TryGetValue(tag, out var item) ? item.GetShift() : 0;

        public bool IsDouble(int tag) => items.TryGetValue(tag, out var item) && item.IsDouble();

        public bool IsExist(int tag) => IsExistPure(tag) || IsExistSequence(tag);

        public bool IsExistPure(int tag) => items.TryGetValue(tag, out var item) && item.GetCount() > 0;

        public bool IsExistSequence(int tag) => groups.ContainsKey(tag);

        public int RemoveTag(int tag)
        {
            bool had = IsExistPure(tag);
            items.Remove(tag);
            return had ? 0 : Fail(CPH5Interface.ErrNoTag, $"The record has no field {tag}.");
        }

        public int RemoveGroup(int tag)
        {
            return groups.Remove(tag) ? 0 : Fail(CPH5Interface.ErrNoTag, $"The record has no group {tag}.");
        }

        public int CopyFrom(CH5IRecord other)
        {
            if (other == null) return Fail(CPH5Interface.ErrArgument, "No record to copy from.");
            var copy = Copy(other);
            items.Clear();
            groups.Clear();
            foreach (var pair in copy.items) items[pair.Key] = pair.Value;
            foreach (var pair in copy.groups) groups[pair.Key] = pair.Value;
            SetOwner(Owner);
            return 0;
        }

        /// <summary>Starts a walk over the fields and groups that hold something, in tag order.</summary>
        public void BeginTourEx()
        {
            tour = items.Where(p => p.Value.GetCount() > 0).Select(p => new KeyValuePair<int, object>(p.Key, p.Value))
                .Concat(groups.Select(p => new KeyValuePair<int, object>(p.Key, p.Value)))
                .OrderBy(p => p.Key).ToList();
            tourIndex = 0;
        }

        /// <summary>The next field of the walk; for a group, null with *isGroup set and the group shown through group.</summary>
        public unsafe CH5IHsCommTagItem GetTagEx(ushort* tag, bool* isGroup, CH5IGroup group)
        {
            if (tour == null) BeginTourEx();
            *isGroup = false;
            if (tourIndex >= tour.Count) return null;
            var entry = tour[tourIndex++];
            *tag = (ushort)entry.Key;
            if (entry.Value is CH5IGroup found)
            {
                *isGroup = true;
                group?.Show(found);
                return null;
            }
            return (CH5IHsCommTagItem)entry.Value;
        }

        internal IEnumerable<KeyValuePair<int, CH5IHsCommTagItem>> Fields => items.Where(p => p.Value.GetCount() > 0);

        internal IEnumerable<KeyValuePair<int, CH5IGroup>> Groups => groups;

        /// <summary>Takes a copy of the other record's fields and groups, each replacing what this record holds under its tag.</summary>
        internal void Merge(CH5IRecord other)
        {
            var copy = Copy(other);
            foreach (var pair in copy.items)
            {
                groups.Remove(pair.Key);
                items[pair.Key] = pair.Value;
            }
            foreach (var pair in copy.groups)
            {
                items.Remove(pair.Key);
                groups[pair.Key] = pair.Value;
            }
            SetOwner(Owner);
        }

        internal int Fail(int errorNo, string errorInfo)
        {
            Owner?.SetLastError(errorInfo);
            return errorNo;
        }

        internal void SetOwner(CH5IHsCommMessage owner)
        {
            Owner = owner;
            foreach (var group in groups.Values) group.SetOwner(owner);
        }

        internal static CH5IRecord Copy(CH5IRecord record)
        {
            using (var stream = new MemoryStream())
            {
                record.Write(new BinaryWriter(stream));
                stream.Position = 0;
                return Read(new BinaryReader(stream));
            }
        }

        internal void Write(BinaryWriter writer)
        {
            var fields = Fields.ToList();
            writer.Write(fields.Count);
            foreach (var pair in fields)
            {
                writer.Write(pair.Key);
                pair.Value.Write(writer);
            }
            writer.Write(groups.Count);
            foreach (var pair in groups)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value.GetRecordCount());
                for (int i = 0; i < pair.Value.GetRecordCount(); i++) pair.Value.GetRecord(i).Write(writer);
            }
        }

        internal static CH5IRecord Read(BinaryReader reader)
        {
            var record = new CH5IRecord();
            for (int i = reader.ReadInt32(); i > 0; i--)
            {
                int tag = reader.ReadInt32();
                record.items[tag] = CH5IHsCommTagItem.Read(reader);
            }
            for (int i = reader.ReadInt32(); i > 0; i--)
            {
                var group = record.SetGroup(reader.ReadInt32());
                for (int j = reader.ReadInt32(); j > 0; j--) group.Add(Read(reader));
            }
            return record;
        }
    }

    public class CH5IGroup : IDisposable
    {
        private List<CH5IRecord> records = new List<CH5IRecord>();
        internal CH5IHsCommMessage Owner;

        public void Dispose()
        {
        }

        public int GetRecordCount() => records.Count;

        public CH5IRecord GetRecord(int index) => index >= 0 && index < records.Count ? records[index] : null;

        public CH5IRecord AddRecord()
        {
            var record = new CH5IRecord { Owner = Owner };
            records.Add(record);
            return record;
        }

        public int AddRecords(int count)
        {
            if (count < 0)
            {
                Owner?.SetLastError($"Cannot add {count} records.");
                return CPH5Interface.ErrArgument;
            }
            for (int i = 0; i < count; i++) AddRecord();
            return 0;
        }

        /// <summary>Makes this group show the records of another.</summary>
        internal void Show(CH5IGroup other)
        {
            records = other.records;
            Owner = other.Owner;
        }

        internal void Add(CH5IRecord record) => records.Add(record);

        internal void RemoveAll(Predicate<CH5IRecord> match) => records.RemoveAll(match);

        internal void SetOwner(CH5IHsCommMessage owner)
        {
            Owner = owner;
            foreach (var record in records) record.SetOwner(owner);
        }
    }
}
