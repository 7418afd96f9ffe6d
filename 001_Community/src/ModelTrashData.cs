/*
 * Lists a deleted person: family and person ids, name, and deletion time.
 */
using System;

namespace Community
{
    class ModelTrashData
    {
        public int familyid { get; set; }
        public int personid { get; set; }
        public string membername { get; set; }
        public DateTime deleteon { get; set; }
    }
}
