-- DataClass(name, fields): a record type; New(values) copies the defaults, then the given values.
function DataClass(name, fields)
    local class = { __cname = name }
    class.New = function(values)
        local obj = {}
        for k, v in pairs(fields) do
            obj[k] = v
        end
        for k, v in pairs(values or {}) do
            obj[k] = v
        end
        return obj
    end
    return class
end
