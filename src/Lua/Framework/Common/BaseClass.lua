-- BaseClass(super): a class table whose New() builds an instance and runs __init up the chain.
function BaseClass(super)
    local class = { super = super }
    class.__index = class
    if super then
        setmetatable(class, { __index = super })
    end
    class.New = function(...)
        local obj = setmetatable({}, class)
        local function init(c, ...)
            if c.super then
                init(c.super, ...)
            end
            if rawget(c, '__init') then
                c.__init(obj, ...)
            end
        end
        init(class, ...)
        return obj
    end
    return class
end

-- Writes a line to the Unity log.
function Log(...)
    local parts = {}
    for i = 1, select('#', ...) do
        parts[#parts + 1] = tostring(select(i, ...))
    end
    CS.UnityEngine.Debug.Log('[Lua] ' .. table.concat(parts, ' '))
end
