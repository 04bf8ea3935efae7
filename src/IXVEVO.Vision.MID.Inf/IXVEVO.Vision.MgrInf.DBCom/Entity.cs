namespace IXVEVO.Vision.MgrInf.DBCom
{
    /// <summary>
    /// @CODE: CT46B 
    /// @FUNCTION: entity definition of the database entity list
    /// @CLASS: Entity
    /// @DATETIME: Oct-03-2011
    /// </summary>
    public class Entity
    {
        /// <summary>
        /// @function(struct,field,method): EntityID
        /// @func class: Entity
        /// @datetime: Oct-03-2011
        /// @optional
        /// @return int
        /// @version
        /// </summary>
        public int EntityID { get; set; }

        /// <summary>
        /// @function(struct,field,method): EntityName
        /// @func class: Entity
        /// @datetime: Oct-03-2011
        /// @optional
        /// @return string
        /// @version
        /// </summary>
        public string EntityName { get; set; }

        /// <summary>
        /// @function(struct,field,method): TableName
        /// @func class: Entity
        /// @datetime: Oct-03-2011
        /// @optional
        /// @return string
        /// @version
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// @function(struct,field,method): IsTable
        /// @func class: Entity
        /// @datetime: Oct-03-2011
        /// @optional
        /// @return bool
        /// @version
        /// </summary>
        public bool IsTable { get; set; }

        /// <summary>
        /// @function(struct,field,method): Description
        /// @func class: Entity
        /// @datetime: Oct-03-2011
        /// @optional
        /// @return string
        /// @version
        /// </summary>
        public string Description { get; set; }
    }
}
